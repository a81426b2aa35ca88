/*
 * Describes one selectable operating system: enum id, name, version, build and a chosen flag.
 */
using SollaTro.Core.Enums.Rental;
using System;
using OperatingSystem = SollaTro.Core.Enums.Rental.OperatingSystem;

namespace SollaTro.Core.Entity.Rental
{
    public class OperatingSystemEntity
    {
        public OperatingSystem OsId { get; set; }
        public string OsName { get; set; }
        /// <summary>
        /// Joins name and version with a space, e.g. "A" and "B" give "A B"; a null version leaves
        /// a trailing space.
        /// </summary>
        public string OsFullName
        {
            get
            {
                return OsName + " " + OsVersion;
            }
        }
        public string OsVersion { get; set; }
        public string OsBuild { get; set; }
        public bool IsChose { get; set; }
    }
}
