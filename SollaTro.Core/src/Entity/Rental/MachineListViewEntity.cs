/*
 * Pure data holder with no logic: every member is an auto-property, so each value is whatever the
 * caller last assigned, and the string properties default to null.
 */
using SollaTro.Core.Enums.Rental;
using System;
using OperatingSystem = SollaTro.Core.Enums.Rental.OperatingSystem;

namespace SollaTro.Core.Entity.Rental
{
    /// <summary>
    /// Slim row for machine lists, a subset of MachineDetailEntity.
    /// </summary>
    public class MachineListViewEntity
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public MachineStatus Status { get; set; }
        /// <summary>
        /// Through the using alias above, this type is the rental enum, not System.OperatingSystem.
        /// </summary>
        public OperatingSystem OperatingSystem { get; set; }
        public string OsVersion { get; set; }
        public long VhdxLength { get; set; }
        public string PackageName { get; set; }
        public string PackageDescription { get; set; }
    }
}
