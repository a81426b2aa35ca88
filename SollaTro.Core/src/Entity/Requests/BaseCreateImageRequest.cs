/*
 * Payload naming a package, operating system, version, build, image name and optional master id;
 * the alias makes OperatingSystem mean the project enum, not System.OperatingSystem.
 */
using SollaTro.Core.Enums.Rental;
using OperatingSystem = SollaTro.Core.Enums.Rental.OperatingSystem;


namespace SollaTro.Core.Entity.Requests
{
    public class BaseCreateImageRequest : BaseRequest
    {
        public string? PackageId { get; set; }

        public OperatingSystem OperatingSystem { get; set; }

        public string? OsVersion { get; set; }

        public string? OsBuild { get; set; }

        public string? ImageName { get; set; }

        public int? MasterId { get; set; }
    }
}
