using System;
using System.Linq;
using System.Threading.Tasks;
using AGActualDataReporter.AGAccessLayer;
using IxtaRia.AGAccessLayer;

namespace AGActualDataReporter
{
    public class Program
    {
        /// <summary>
        /// Connects to the server, reads the vehicle list, asks the trip of each vehicle's last
        /// report day and prints one line a row.
        /// </summary>
        public static async Task Main()
        {
            await AutographApi.InitializeAsync();
            var carList = await AutographApi.GetCarDeviceListAsync();
            await new UpdateService().Update(carList.Where(car => !car.IsGroup).ToList());

            foreach (var car in carList)
            {
                if (car.IsGroup)
                {
                    Console.WriteLine(car.Name);
                    continue;
                }
                var online = car.OnlineData;
                Console.WriteLine(car.ToString() + car.Data.CarDevice + " " + online.Status + " " + online.CarLastTime +
                                  " power=" + online.CarPower + " stop=" + online.CarStop + " coord=" + online.CarCoord +
                                  " distance=" + (car.TripData == null ? "-" : car.TripData.TripDistance + " km"));
            }
        }
    }
}
