/*
 * Tests the AutographApi access layer, UpdateService and Program.Main against the stub automation
 * object, which reads an XML fixture from the file that AUTOGRAPH_DATA names. Every test first
 * calls Connect, which writes that fixture to a temp file, initializes the API and returns the
 * flat list, so each test starts from the same data. The list puts each group row before its
 * vehicles, which fixes the indexes the tests use: 0 Buses, 1 to 3 its cars, 4 Trucks, 5 KamAZ, 6
 * ZIL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AGActualDataReporter;
using AGActualDataReporter.AGAccessLayer;
using AGActualDataReporter.Domain;
using IxtaRia.AGAccessLayer;
using Xunit;

namespace AGActualDataReporter.Tests
{
    // AutographApi is static, so every test that reaches it stays in this one class.
    public class AutographApiTests
    {
        /// <summary>
        /// The day on which KamAZ's fixed LastTime and two of its trips fall; trip windows run from
        /// this day to the next.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 1);

        private static async Task<List<Car>> Connect()
        {
            // Bus LastTimes are set relative to the clock, so their age, and with it the status
            // the tests expect, holds whenever the tests run.
            string Ago(int minutes) => DateTime.Now.AddMinutes(-minutes).ToString("yyyy-MM-dd HH:mm:ss");
            var path = Path.Combine(Path.GetTempPath(), "AutographApiTests.xml");
            File.WriteAllText(path, $@"<AutoGRAPH>
  <Group Name=""Buses"">
    <Car Device=""1001"" Model=""PAZ"" Number=""A1"" Route=""12"" Drivers=""Ivanov"" LastTime=""{Ago(1)}"" Flags=""1032"" Sensor1=""1""/>
    <Car Device=""1002"" Model=""LiAZ"" Number=""A2"" LastTime=""{Ago(12)}"" Flags=""134217728""/>
    <Car Device=""1003"" Model=""MAZ"" Number=""A3"" LastTime=""{Ago(45)}""/>
  </Group>
  <Group Name=""Trucks"">
    <Car Device=""2001"" Model=""KamAZ"" Number=""B1"" LastTime=""2026-12-01 15:30:00"">
      <Trip Start=""2026-11-30 06:00:00"" End=""2026-11-30 09:00:00"" Distance=""5000""/>
      <Trip Start=""2026-12-01 06:00:00"" End=""2026-12-01 09:00:00"" EndName=""Depot"" EndAddress=""Lenina 1"" EndRealTime=""2026-12-01 09:05:00"" Distance=""84200"" MaxSpeed=""72"" Motor1Hours=""3"" Tank1EndLevel=""40""/>
      <Trip Start=""2026-12-01 10:00:00"" End=""2026-12-01 12:00:00"" Distance=""1000""/>
    </Car>
    <Car Device=""2002"" Model=""ZIL"" Number=""B2"" LastTime="""" Flags=""134218760"" Sensor1=""1""/>
  </Group>
</AutoGRAPH>");
            // Must be set before InitializeAsync, because the stub reads the path in its
            // constructor.
            Environment.SetEnvironmentVariable("AUTOGRAPH_DATA", path);
            await AutographApi.InitializeAsync();
            return await AutographApi.GetCarDeviceListAsync();
        }

        [Fact]
        public async Task ListReadsGroupRowsThenTheirVehicles()
        {
            var cars = await Connect();

            Assert.True(AutographApi.IsInitialize);
            // Group rows read as name and vehicle count in parentheses, and vehicles as model and
            // number, both in file order.
            Assert.Equal(new[] { "Buses(3)", "PAZ - A1", "LiAZ - A2", "MAZ - A3", "Trucks(2)", "KamAZ - B1", "ZIL - B2" },
                         cars.Select(car => car.Name));
            var group = cars[4];
            Assert.True(group.IsGroup);
            Assert.Equal(2, group.GroupAmount);
            var vehicle = cars[5];
            Assert.False(vehicle.IsGroup);
            Assert.Equal(group.CarId, vehicle.ParentId);
            Assert.Equal("Trucks", vehicle.GroupName);
            Assert.Equal(2001, vehicle.Data.CarDevice);
            // Both indexes are 1-based and the car index counts within the group, as the stub
            // expects.
            Assert.Equal(2, vehicle.Data.GroupIndex);
            Assert.Equal(1, vehicle.Data.CarIndex);
            Assert.Equal("Ivanov", cars[1].Data.CarDrivers);
            Assert.Equal("12", cars[1].Data.CarRoute);
        }

        [Fact]
        public async Task StatusIsRatedByTheAgeOfTheLastTime()
        {
            var cars = await Connect();

            // The bus LastTimes are 1, 12 and 45 minutes old, and ZIL's LastTime is empty.
            Assert.Equal(new[] { CarLAState.OK, CarLAState.Warn, CarLAState.Fail, CarLAState.NoData },
                         new[] { cars[1], cars[2], cars[3], cars[6] }.Select(car => car.OnlineData.Status));
        }

        [Fact]
        public async Task FlagsAndSensorsAreDecodedAndDroppedWithoutLastTime()
        {
            var cars = await Connect();

            var online = cars[1].OnlineData;
            // Bus A1 has Flags 1032 and Sensor1 set; Sensor2 is missing, which the stub reads as
            // 0, so it is expected false.
            Assert.Equal(new bool?[] { true, true, false }, new[] { online.CarPower, online.CarStop, online.CarCoord });
            Assert.True(online.CarSensor.Sensor1State);
            Assert.False(online.CarSensor.Sensor2State);
            Assert.True(cars[2].OnlineData.CarCoord);
            Assert.False(cars[2].OnlineData.CarPower);

            // ZIL has flags and Sensor1 set, yet its empty LastTime is expected to turn every
            // decoded value into null.
            var noData = cars[6].OnlineData;
            Assert.Null(noData.CarLastTime);
            Assert.Equal(new bool?[] { null, null, null }, new[] { noData.CarPower, noData.CarStop, noData.CarCoord });
            Assert.Null(noData.CarSensor.Sensor1State);
            Assert.Null(noData.CarSensor.Sensor8State);
        }

        [Fact]
        public async Task CarDistanceIsTheFirstTripInTheWindowOrNull()
        {
            await Connect();

            // The previous day's trip falls outside the window; of the two trips inside it, the
            // first in file order is expected, so Distance 84200 reads as 84.2 rather than 1.
            var trip = await AutographApi.GetCarDistanceAsync(2001, Day, Day.AddDays(1));
            Assert.Equal(84.2, trip.TripDistance, 6);
            Assert.Equal("Depot", trip.TripEndName);
            Assert.Equal("Lenina 1", trip.TripEndAddress);
            Assert.Equal(new DateTime(2026, 12, 1, 9, 5, 0), trip.TripEndRealTime);
            Assert.Equal(72, trip.TripMaxSpeed);
            Assert.Equal(40, trip.TripTank1EndLevel);
            // Attributes the trip lacks, which the stub reads as 0, are expected as null.
            Assert.Null(trip.TripTank2EndLevel);
            Assert.Equal(3, trip.TripMoto1);
            Assert.Null(trip.TripMoto2);

            // Bus 1001 has no trips at all.
            Assert.Null(await AutographApi.GetCarDistanceAsync(1001, Day, Day.AddDays(1)));
        }

        [Fact]
        public async Task UpdateTakesTheTripOfTheLastTimeDay()
        {
            var cars = await Connect();
            var kept = new AutographTripData();
            // ZIL has no LastTime, so the test expects Update to leave this preset trip in place
            // as the same instance.
            cars[6].TripData = kept;

            await new UpdateService().Update(cars.Where(car => !car.IsGroup).ToList());

            Assert.Equal(84.2, cars[5].TripData.TripDistance, 6);
            Assert.Same(kept, cars[6].TripData);
        }

        [Fact]
        public async Task UpdateOfOneCarReturnsTheTripWithoutStoringIt()
        {
            var cars = await Connect();
            var service = new UpdateService();

            Assert.Equal(84.2, (await service.Update(cars[5])).TripDistance, 6);
            // Only the list overload stores the trip on the car.
            Assert.Null(cars[5].TripData);
            Assert.Null(await service.Update(cars[6]));
        }

        [Fact]
        public async Task StartPrintsTheReport()
        {
            await Connect();
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                await Program.Main();
            }
            finally
            {
                // Restored in finally so that later tests write to the real console even if Main
                // throws.
                Console.SetOut(console);
            }

            var lines = output.ToString().Split(Environment.NewLine);
            Assert.Contains("Trucks(2)", lines);
            // The interpolated 84.2 is formatted in the current culture, as the concatenation in
            // Main is, so the match holds under any culture; KamAZ's fixed LastTime is long past,
            // hence Fail.
            Assert.Contains(lines, line => line.StartsWith("Имя ТС: KamAZ - B1№АГ: 2001 Fail ") && line.EndsWith($"distance={84.2} km"));
            Assert.Contains(lines, line => line.StartsWith("Имя ТС: ZIL - B2№АГ: 2002 NoData ") && line.EndsWith("distance=-"));
        }
    }
}
