/*
 * Holds the summary of one trip: driver, end point name, address and coordinates, end time,
 * distance, speeds, optional TripMoto1 and TripMoto2, and four optional tank end levels.
 */
using System;

namespace AGActualDataReporter.Domain
{
    public class AutographTripData
    {
        public string TripDriverName { get; set; }
        public string TripEndName { get; set; }
        public string TripEndAddress { get; set; }
        /// <summary>
        /// Latitude and longitude are not nullable, so an unset end point reads as 0, 0 rather than
        /// null.
        /// </summary>
        public double TripEndLatitude { get; set; }
        public double TripEndLongitude { get; set; }
        public DateTime? TripEndRealTime { get; set; }
        public double TripDistance { get; set; }
        public double? TripMoto1 { get; set; }
        public double? TripMoto2 { get; set; }
        public string TripRealCont { get; set; }
        public double TripMaxSpeed { get; set; }
        public double TripAverSpeed { get; set; }
        /// <summary>
        /// Each tank level is nullable, so a tank without a reading can stay null instead of 0.
        /// </summary>
        public double? TripTank1EndLevel { get; set; }
        public double? TripTank2EndLevel { get; set; }
        public double? TripTank3EndLevel { get; set; }
        public double? TripTank4EndLevel { get; set; }

    }
}
