// Stand-in for the automation object of the vehicle-tracking server, which can't be had here.
// It reads groups, vehicles and trips from the XML file that AUTOGRAPH_DATA names (AutoGRAPH.xml
// in the working directory when unset) and has only the members that AutographApi calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace AutoGRAPH
{
    public class AutoGRAPHAutomation
    {
        private readonly List<XElement> _groups;
        private List<XElement> _trips = new List<XElement>();

        public AutoGRAPHAutomation()
        {
            var path = Environment.GetEnvironmentVariable("AUTOGRAPH_DATA");
            _groups = XDocument.Load(string.IsNullOrEmpty(path) ? "AutoGRAPH.xml" : path).Root.Elements("Group").ToList();
        }

        // Indexes are 1-based; the car index counts within the selected group.
        public int GroupIndex { get; set; }
        public int CarIndex { get; set; }
        public int TripIndex { get; set; }

        private XElement Group { get { return _groups[GroupIndex - 1]; } }
        private XElement Car { get { return Group.Elements("Car").ElementAt(CarIndex - 1); } }
        private XElement Trip { get { return _trips[TripIndex - 1]; } }

        public int GroupsNum { get { return _groups.Count; } }
        public string GroupName { get { return Text(Group, "Name"); } }
        public int GroupCarsNum { get { return Group.Elements("Car").Count(); } }

        public int CarDevice { get { return Integer(Car, "Device"); } }
        public string CarModel { get { return Text(Car, "Model"); } }
        public string CarNumber { get { return Text(Car, "Number"); } }
        public string CarRoute { get { return Text(Car, "Route"); } }
        public string CarDrivers { get { return Text(Car, "Drivers"); } }
        public string CarAlias { get { return Text(Car, "Alias"); } }
        public string CarTelNum { get { return Text(Car, "TelNum"); } }
        public string CarLastTime { get { return Text(Car, "LastTime"); } }
        public string CarLastATime { get { return Text(Car, "LastATime"); } }
        public int CarFlags { get { return Integer(Car, "Flags"); } }
        public int CarSensor1 { get { return Integer(Car, "Sensor1"); } }
        public int CarSensor2 { get { return Integer(Car, "Sensor2"); } }
        public int CarSensor3 { get { return Integer(Car, "Sensor3"); } }
        public int CarSensor4 { get { return Integer(Car, "Sensor4"); } }
        public int CarSensor5 { get { return Integer(Car, "Sensor5"); } }
        public int CarSensor6 { get { return Integer(Car, "Sensor6"); } }
        public int CarSensor7 { get { return Integer(Car, "Sensor7"); } }
        public int CarSensor8 { get { return Integer(Car, "Sensor8"); } }

        /// <summary>
        /// Keeps, in file order, the trips of the device that start and end inside [start, end];
        /// the times come in the form dd.MM.yyyy HH:mm:ss.
        /// </summary>
        public void WaitForComputing(string cars, int carDevice, string start, string end, string channel, int mode)
        {
            var from = DateTime.ParseExact(start, "dd.MM.yyyy HH:mm:ss", null);
            var to = DateTime.ParseExact(end, "dd.MM.yyyy HH:mm:ss", null);
            _trips = _groups.SelectMany(group => group.Elements("Car"))
                            .Where(car => Integer(car, "Device") == carDevice)
                            .SelectMany(car => car.Elements("Trip"))
                            .Where(trip => Time(trip, "Start") >= from && Time(trip, "End") <= to)
                            .ToList();
        }

        public int TripsNum { get { return _trips.Count; } }
        public string TripDriverName { get { return Text(Trip, "DriverName"); } }
        public string TripEndName { get { return Text(Trip, "EndName"); } }
        public string TripEndAddress { get { return Text(Trip, "EndAddress"); } }
        public string TripEndRealTime { get { return Text(Trip, "EndRealTime"); } }
        public string TripRealCont { get { return Text(Trip, "RealCont"); } }
        public double TripEndLatitude { get { return Number(Trip, "EndLatitude"); } }
        public double TripEndLongitude { get { return Number(Trip, "EndLongitude"); } }
        public double TripDistance { get { return Number(Trip, "Distance"); } }
        public double TripMaxSpeed { get { return Number(Trip, "MaxSpeed"); } }
        public double TripAverSpeed { get { return Number(Trip, "AverSpeed"); } }
        public double TripMotor1Hours { get { return Number(Trip, "Motor1Hours"); } }
        public double TripMotor2Hours { get { return Number(Trip, "Motor2Hours"); } }
        public double TripTank1EndLevel { get { return Number(Trip, "Tank1EndLevel"); } }
        public double TripTank2EndLevel { get { return Number(Trip, "Tank2EndLevel"); } }
        public double TripTank3EndLevel { get { return Number(Trip, "Tank3EndLevel"); } }
        public double TripTank4EndLevel { get { return Number(Trip, "Tank4EndLevel"); } }

        private static string Text(XElement element, string name)
        {
            return (string)element.Attribute(name) ?? "";
        }

        private static int Integer(XElement element, string name)
        {
            return int.Parse((string)element.Attribute(name) ?? "0", CultureInfo.InvariantCulture);
        }

        private static double Number(XElement element, string name)
        {
            return double.Parse((string)element.Attribute(name) ?? "0", CultureInfo.InvariantCulture);
        }

        private static DateTime Time(XElement element, string name)
        {
            return DateTime.Parse(Text(element, name), CultureInfo.InvariantCulture);
        }
    }
}
