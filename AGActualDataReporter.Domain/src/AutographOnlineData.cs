/*
 * Holds a vehicle's latest timestamps, sensor states, status and flags, mostly as nullable values.
 */
using System;

namespace AGActualDataReporter.Domain
{
    public class AutographOnlineData
    {
        public DateTime? CarLastTime { get; set; }
        public DateTime? CarLastATime { get; set; }
        public CarSensor CarSensor { get; set; }
        public CarLAState Status { get; set; }
        public bool? CarPower { get; set; }
        public bool? CarStop { get; set; }
        public bool? CarCoord { get; set; }
        /// <summary>
        /// Casts the enum, so Warn gives 2 and NoData gives 100; a Status that was never set gives
        /// 0.
        /// </summary>
        public int StatusInt { get { return (int)this.Status; } }
    }
}
