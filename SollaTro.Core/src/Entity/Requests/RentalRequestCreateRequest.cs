/*
 * Package id and operating system for a new rental; the alias picks the project enum, not
 * System.OperatingSystem.
 */
using SollaTro.Core.Enums.Rental;
using OperatingSystem = SollaTro.Core.Enums.Rental.OperatingSystem;


namespace SollaTro.Core.Entity.Requests
{
	public class RentalRequestCreateRequest : BaseRequest
	{
		public string PackageId { get; set; } = default!;

		public OperatingSystem OperatingSystem { get; set; }
	}
}
