/*
 * Lists masters for a package, optionally narrowed by category, OS version and build; CategoryId
 * with default! is simply null. The alias selects the project OperatingSystem enum.
 */
using SollaTro.Core.Enums.Rental;
using OperatingSystem = SollaTro.Core.Enums.Rental.OperatingSystem;


namespace SollaTro.Core.Entity.Requests
{
    public class MasterListViewRequest : BaseRequest
    {
        public string PackageId { get; set; } = default!;

        public int? CategoryId { get; set; } = default!;

        public OperatingSystem OperatingSystem { get; set; }

        public string? OsVersion { get; set; }

        public string? OsBuild { get; set; }
    }
}
