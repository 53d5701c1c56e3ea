/*
 * Joins the descriptive, online and trip data of one entry under a name and group name, with a
 * group flag, group count and two Guid identifiers.
 */
using System;

namespace AGActualDataReporter.Domain
{
    public class Car
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
        public AutographData Data { get; set; }
        public AutographOnlineData OnlineData { get; set; }
        public AutographTripData TripData { get; set; }
        public bool IsGroup { get; set; }
        public Guid CarId { get; set; }
        public Guid ParentId { get; set; }
        public int GroupAmount { get; set; }

        /// <summary>
        /// Puts Name between two fixed labels; a null Name is joined as an empty string.
        /// </summary>
        public override string ToString()
        {
            return "Имя ТС: " + this.Name + "№АГ: ";
        }
    }
}
