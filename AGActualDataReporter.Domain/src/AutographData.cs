/*
 * Holds one vehicle's descriptive fields as settable properties: integer group index, car index
 * and device, plus text for model, number, route, drivers, alias and phone.
 */
namespace AGActualDataReporter.Domain
{
    public class AutographData
    {
        public int GroupIndex { get; set; }
        public int CarIndex { get; set; }
        public int CarDevice { get; set; }
        public string CarModel { get; set; }
        public string CarNumber { get; set; }
        public string CarRoute { get; set; }
        public string CarDrivers { get; set; }
        public string CarAlias { get; set; }
        public string CarTelNum { get; set; }
    }
}
