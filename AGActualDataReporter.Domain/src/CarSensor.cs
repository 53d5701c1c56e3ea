/*
 * Holds eight sensor states, each a nullable bool, so every sensor can be true, false or null.
 */
using AGActualDataReporter.Domain;

namespace AGActualDataReporter.Domain
{
    public class CarSensor
    {
        public bool? Sensor1State { get; set; }
        public bool? Sensor2State { get; set; }
        public bool? Sensor3State { get; set; }
        public bool? Sensor4State { get; set; }
        public bool? Sensor5State { get; set; }
        public bool? Sensor6State { get; set; }
        public bool? Sensor7State { get; set; }
        public bool? Sensor8State { get; set; }
    }
}
