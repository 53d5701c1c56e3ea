/*
 * Fetches trip data for a car over the whole calendar day that holds the car's last reported time,
 * from midnight to the next midnight, through AutographApi.GetCarDistanceAsync. The list overload
 * stores each result on the car's TripData, and the single-car overload returns it. Cars with no
 * readable last time are skipped or give null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AGActualDataReporter.Domain;

namespace AGActualDataReporter.AGAccessLayer
{
    public class UpdateService
    {
        public async Task Update(List<Car> carList)
        {
            // Cars are handled one at a time, each request finishing before the next starts; a car
            // whose request yields null gets TripData set to null.
            foreach (var item in carList)
            {
                var carLastTime = item.OnlineData.CarLastTime;
                // A skipped car keeps whatever TripData it had before.
                if (carLastTime == null)
                    continue;

                //Необходимо запрашивать по полному дню
                var dataDate = new DateTime(carLastTime.Value.Year, carLastTime.Value.Month, carLastTime.Value.Day);
                // For example, a last time of 17:45 gives a window from 00:00 that day to 00:00
                // the next day.
                var dataDateEnd = dataDate.AddDays(1);

                item.TripData =
                    await
                    IxtaRia.AGAccessLayer.AutographApi.GetCarDistanceAsync(item.Data.CarDevice,
                                                                                 dataDate,
                                                                                 dataDateEnd);
            }
            return;
        }

        public async Task<AutographTripData> Update(Car car)
        {
            var carLastTime = car.OnlineData.CarLastTime;
            // Null here looks the same to callers as a day with no trips or a failed computation.
            if (carLastTime == null)
                return null;

            //Необходимо запрашивать по полному дню
            var dataDate = new DateTime(carLastTime.Value.Year, carLastTime.Value.Month, carLastTime.Value.Day);
            var dataDateEnd = dataDate.AddDays(1);

            return await
                    IxtaRia.AGAccessLayer.AutographApi.GetCarDistanceAsync(car.Data.CarDevice,
                                                                                 dataDate,
                                                                                 dataDateEnd);
        }
    }
}
