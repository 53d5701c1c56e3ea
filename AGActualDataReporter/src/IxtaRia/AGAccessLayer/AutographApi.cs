/*
 * Wraps one shared static AutoGRAPH COM automation object that acts as a cursor: setting a group,
 * car or trip index changes what its other properties return. InitializeAsync must complete first,
 * since every other member reads _autoGraph. GetCarDeviceList walks every group and its cars,
 * yielding a group entry followed by its cars, each with static data and an online snapshot whose
 * Status is rated by the age of its last time. GetCarDistanceAsync runs a trip computation for one
 * device over a time window under a lock and maps the first trip. Date strings read from the
 * object are parsed into nullable times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AGActualDataReporter.Domain;
using AutoGRAPH;

namespace IxtaRia.AGAccessLayer
{
    public partial class AutographApi
    {
        #region  Properties
        /// <summary>
        /// Инициализирован ли COM объект
        /// </summary>
        public static bool IsInitialize { get; set; }
        
        /// <summary>
        /// Data younger than this rates a vehicle Ok. Ages at or beyond it rate Warn below
        /// TS_LEVEL_WARN and Fail otherwise. A vehicle with no readable last time is rated NoData.
        /// </summary>
        public static readonly TimeSpan TS_LEVEL_OK = TimeSpan.FromMinutes(5);
        public static readonly TimeSpan TS_LEVEL_WARN = TimeSpan.FromMinutes(30);
        public static readonly TimeSpan TS_LEVEL_FAIL = TimeSpan.FromMinutes(120);

        /// <summary>
        /// COM entity
        /// </summary>
        private static AutoGRAPHAutomation _autoGraph = null;

        private static int _counterDelay = 0;

        #endregion
        

        #region  COM API
        #region  Initializing

        /// <summary>
        /// <para>Инициализация соединения с СА "AutoGRAPH"</para>
        /// <para>Необходима перед любыми запросами к СА</para>
        /// </summary>
        public static Task InitializeAsync()
        {
            // Creates the COM object on a thread-pool task; callers must await this before
            // anything else, because the other members dereference _autoGraph and
            // GetCarDistanceAsync locks on it, which throws while it is still null.
            return TaskEx.Run(() => Initialize());
        }

        /// <summary>
        /// IsInitialize is set only after the constructor returns, so a failed construction leaves
        /// the flag as it was and the exception comes out through the task from InitializeAsync.
        /// </summary>
        static void Initialize()
        {
            _autoGraph = new AutoGRAPHAutomation();
            IsInitialize = true;
        }
        
        /// <summary>
        /// Only the flag is cleared; the existing COM object stays in _autoGraph.
        /// </summary>
        static void DeInitialize()
        {
            IsInitialize = false;
        }
        #endregion
        #endregion
        
        #region Utils
        
        /// <summary>
        /// Получить список автомобилей, доступных для текущей учетной записи в "AutoGRAPH"
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Car> GetCarDeviceList()
        {            
            // Group and car indices are 1-based, and GroupsNum and GroupCarsNum are read again on
            // each loop test. As an iterator this runs lazily, moving the shared cursor between
            // yields, so other uses of _autoGraph must not run while it is being enumerated.
            for (int groupIndex = 1; groupIndex <= _autoGraph.GroupsNum; groupIndex++)
            {
                _autoGraph.GroupIndex = groupIndex;

                // The group entry is a Car with IsGroup set and a name such as "Trucks(3)" for a
                // group of three cars; its fresh CarId becomes the ParentId of every car yielded
                // after it in this group.
                var groupCar = new Car
                                 {
                                     IsGroup = true,
                                     Name = _autoGraph.GroupName + "(" + _autoGraph.GroupCarsNum + ")",
                                     CarId = Guid.NewGuid(),
                                     GroupAmount = _autoGraph.GroupCarsNum
                                 };
                yield return groupCar;

                // GroupCarsNum here refers to the group selected by GroupIndex just above.
                for (int i = 1;i <= _autoGraph.GroupCarsNum;i ++)
                {
                    _autoGraph.CarIndex = i;

                    // Both readers take their values from the car selected by the CarIndex
                    // assignment above, so they must run after it.
                    AutographData carData = GetAutographData();
                    AutographOnlineData carOnlineData = GetAutographOnlineData();
                
                    // Without a parsable last time the online data is blanked: sensors are
                    // replaced with a default CarSensor and the power, stop and coordinate flags
                    // are nulled, while Status is already NoData.
                    if(carOnlineData.CarLastTime == null)
                    {
                        carOnlineData.CarSensor = new CarSensor();
                        carOnlineData.CarPower = null;
                        carOnlineData.CarStop = null;
                        carOnlineData.CarCoord = null;
                    }

                    // The name joins model and number, as in "Model - Number"; CarId is a new Guid
                    // on every enumeration, so ids are not stable between calls.
                    yield return new Car
                                     {
                                         Name = _autoGraph.CarModel + " - " + _autoGraph.CarNumber,
                                         GroupName = _autoGraph.GroupName,
                                         Data = carData,
                                         CarId = Guid.NewGuid(),
                                         IsGroup = false,
                                         OnlineData = carOnlineData,
                                         ParentId = groupCar.CarId
                                     };
                }
            }
        }


        /// <summary>
        /// <para>Создает объект автомобиля с оперативными данными</para>
        /// <para>Происходит чтение числовых и строковых параметров объекта доступного в текущей группе АТС. Объект должен быть выделен в списке объектов АТС до этого.</para>
        /// <para>Оперативные данные объекта (такие как координаты, датчики, счетчики и т.д.), читаются с учетом того как настроен объект, кроме того читаются только данные за период, указанный в соответствующих свойствах</para>
        /// </summary>
        /// <returns></returns>
        private static AutographOnlineData GetAutographOnlineData()
        {
        // Status is rated by the age of the last time; it stays NoData when that time cannot be
        // parsed.
        var lastTime = GetLastTimeData();
        var lastCarLaState = CarLAState.NoData;
            
            //status calculate
        if (lastTime != null)
        {
            // DateTime.Now is compared with the parsed time as given, so a last time in the future
            // yields a negative span and rates OK.
            var ts = DateTime.Now - lastTime.Value;
            // For example, an age of 3 minutes rates OK, 12 minutes Warn and 45 minutes Fail.
            if (ts < TS_LEVEL_OK)
            {
                lastCarLaState = CarLAState.OK;
            }
            else if (ts >= TS_LEVEL_OK && ts < TS_LEVEL_WARN)
            {
                lastCarLaState = CarLAState.Warn;
            }
            else
            {
                lastCarLaState = CarLAState.Fail;
            }
        }

        // Power, stop and coordinate flags are three bits of the same CarFlags value, and each
        // sensor value becomes true when nonzero through Convert.ToBoolean.
        return new AutographOnlineData
            {
                Status = lastCarLaState,
                CarLastTime = lastTime,
                CarLastATime = GetLastATimeData(),
                CarPower = GetPowerFlag(_autoGraph.CarFlags),
                CarStop = GetStopFlag(_autoGraph.CarFlags),
                CarCoord = GetCoordFlag(_autoGraph.CarFlags),
                CarSensor = new CarSensor
                {
                    Sensor1State = Convert.ToBoolean(_autoGraph.CarSensor1),
                    Sensor2State = Convert.ToBoolean(_autoGraph.CarSensor2),
                    Sensor3State = Convert.ToBoolean(_autoGraph.CarSensor3),
                    Sensor4State = Convert.ToBoolean(_autoGraph.CarSensor4),
                    Sensor5State = Convert.ToBoolean(_autoGraph.CarSensor5),
                    Sensor6State = Convert.ToBoolean(_autoGraph.CarSensor6),
                    Sensor7State = Convert.ToBoolean(_autoGraph.CarSensor7),
                    Sensor8State = Convert.ToBoolean(_autoGraph.CarSensor8),
                }
            };
        }

        /// <summary>
        /// Returns the first trip computed for the device in the window [startTime, endTime], or
        /// null when the server reports no trips or the computation fails. The times are sent as
        /// text in dd.MM.yyyy HH:mm:ss form.
        /// </summary>
        public static Task<AutographTripData> GetCarDistanceAsync(int carDevice, DateTime startTime, DateTime endTime)
        {
            // The blocking computation runs on a thread-pool task. The lock serialises calls
            // because TripsNum, TripIndex and the Trip* properties belong to the one shared object
            // and must be read under the same lock as the computation that filled them.
            return TaskEx.Run(() =>
                                        {
                                            lock (_autoGraph)
                                            {
                                                try
                                                {
                                                    // Any exception from the computation is discarded,
                                                    // and the car gets no trip data rather than the
                                                    // trips of an earlier computation.
                                                    _autoGraph.WaitForComputing("*", carDevice,
                                                                                startTime.ToString("dd.MM.yyyy HH:mm:ss"),
                                                                                endTime.ToString("dd.MM.yyyy HH:mm:ss"),
                                                                                "GSM", 0);
                                                }
                                                catch (Exception)
                                                {
                                                    return null;
                                                }

                                                // Only the first trip is read; TripIndex is 1-based
                                                // and selects which trip the Trip* properties
                                                // describe, and any further trips are ignored.
                                                if (_autoGraph.TripsNum > 0)
                                                {
                                                    _autoGraph.TripIndex = 1;  
                                                    // TripDistance is divided by 1000 as a double, so
                                                    // 15300 becomes 15.3. Tank levels and motor hours
                                                    // map zero to null, so a real zero reading cannot be
                                                    // told from a missing one. An unparsable end time
                                                    // becomes null through GetTime.
                                                    return new AutographTripData
                                                                         {
                                                                             TripDriverName = _autoGraph.TripDriverName,
                                                                             TripEndName = _autoGraph.TripEndName,
                                                                             TripEndAddress = _autoGraph.TripEndAddress,
                                                                             TripEndLatitude = _autoGraph.TripEndLatitude,
                                                                             TripEndLongitude = _autoGraph.TripEndLongitude,
                                                                             TripEndRealTime =
                                                                                 GetTime(_autoGraph.TripEndRealTime),
                                                                             TripDistance = _autoGraph.TripDistance/1000d,
                                                                             TripTank1EndLevel =
                                                                                 _autoGraph.TripTank1EndLevel != 0
                                                                                     ? _autoGraph.TripTank1EndLevel
                                                                                     : null,
                                                                             TripRealCont = _autoGraph.TripRealCont,
                                                                             TripTank2EndLevel =
                                                                                 _autoGraph.TripTank2EndLevel != 0
                                                                                     ? _autoGraph.TripTank2EndLevel
                                                                                     : null,
                                                                             TripTank3EndLevel =
                                                                                 _autoGraph.TripTank3EndLevel != 0
                                                                                     ? _autoGraph.TripTank3EndLevel
                                                                                     : null,
                                                                             TripTank4EndLevel =
                                                                                 _autoGraph.TripTank4EndLevel != 0
                                                                                     ? _autoGraph.TripTank4EndLevel
                                                                                     : null,
                                                                             TripMoto1 =
                                                                                 _autoGraph.TripMotor1Hours != 0
                                                                                     ? _autoGraph.TripMotor1Hours
                                                                                     : null,
                                                                             TripMoto2 =
                                                                                 _autoGraph.TripMotor2Hours != 0
                                                                                     ? _autoGraph.TripMotor2Hours
                                                                                     : null,
                                                                             TripMaxSpeed = _autoGraph.TripMaxSpeed,
                                                                             TripAverSpeed = _autoGraph.TripAverSpeed
                                                                         };
                                                }
                                                // No trips gives null, the same result as a failed
                                                // computation, so callers cannot tell the two apart.
                                                return null;
                                            }
                                        });
        }

        /// <summary>
        /// Флаг "есть координаты"
        /// </summary>
        /// <param name="carFlags"></param>
        /// <returns></returns>
        private static bool GetCoordFlag(int carFlags)
        {
            // Tests bit 27 of the flags; Convert.ToBoolean turns any nonzero result into true, so
            // flags 0x8000008 give true here and in GetPowerFlag.
            return Convert.ToBoolean(carFlags & 0x8000000);
        }

        /// <summary>
        /// Данные об остановках
        /// </summary>
        /// <param name="carFlags"></param>
        /// <returns></returns>
        private static bool GetStopFlag(int carFlags)
        {
            // Tests bit 10 of the flags.
            return Convert.ToBoolean(carFlags & 1024);
        }

        /// <summary>
        /// Данные о зажигании
        /// </summary>
        /// <param name="carFlags"></param>
        /// <returns></returns>
        private static bool GetPowerFlag(int carFlags)
        {
            // Tests bit 3 of the flags.
            return Convert.ToBoolean(carFlags & 8);
        }

        /// <summary>
        /// Статические данные автомобиля
        /// </summary>
        /// <returns></returns>
        private static AutographData GetAutographData()
        {
            // Copies the static fields of the car under the cursor; CarDevice is the value
            // UpdateService later passes to GetCarDistanceAsync.
            return new AutographData
            {
                GroupIndex = _autoGraph.GroupIndex,
                CarIndex=_autoGraph.CarIndex,
                CarDevice = _autoGraph.CarDevice,
                CarModel = _autoGraph.CarModel,
                CarNumber = _autoGraph.CarNumber,
                CarRoute = _autoGraph.CarRoute,
                CarDrivers = _autoGraph.CarDrivers,
                CarAlias = _autoGraph.CarAlias,
                CarTelNum = _autoGraph.CarTelNum,
            };
        }

        private static DateTime? GetLastATimeData()
        {
            return GetTime(_autoGraph.CarLastATime);
        }

        private static DateTime? GetLastTimeData()
        {
            return GetTime(_autoGraph.CarLastTime);
        }

        /// <summary>
        /// DateTime.TryParse reads the string by the current culture; a null, empty or unreadable
        /// string yields null rather than an exception.
        /// </summary>
        private static DateTime? GetTime(string dataTime)
        {
            DateTime? res = null;
            DateTime newDate;
            if (DateTime.TryParse(dataTime, out newDate))
                res = newDate;
            return res;
        }

        /// <summary>
        /// Получить список автомобилей, доступных для текущей учетной записи в "AutoGRAPH"
        /// </summary>
        /// <returns></returns>
        public static Task<List<Car>> GetCarDeviceListAsync()
        {
            // Runs the whole enumeration on one task and materialises it with ToList, so all
            // cursor moves happen in order before the list is returned.
            return TaskEx.Run(() =>
                    {
                        return GetCarDeviceList().ToList();
                    });
        }
        #endregion
    }
}
