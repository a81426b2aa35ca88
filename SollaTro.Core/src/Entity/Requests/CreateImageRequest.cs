/*
 * Has the same fields as BaseCreateImageRequest but derives from BaseRequest directly, so neither
 * type converts to the other; the alias picks the project OperatingSystem enum.
 */
using SollaTro.Core.Enums.Rental;
using OperatingSystem = SollaTro.Core.Enums.Rental.OperatingSystem;


namespace SollaTro.Core.Entity.Requests
{
    public class CreateImageRequest : BaseRequest
    {
        public string? PackageId { get; set; }

        public OperatingSystem OperatingSystem { get; set; }

        public string? OsVersion { get; set; }

        public string? OsBuild { get; set; }

        public string? ImageName { get; set; }

        public int? MasterId { get; set; }
    }
}
