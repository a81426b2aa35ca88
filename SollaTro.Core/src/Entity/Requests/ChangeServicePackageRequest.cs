/*
 * Pairs a machine id with the package id to switch it to.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class ChangeServicePackageRequest : BaseRequest
	{
		public string? PackageId { get; set; }

		public long MachineId { get; set; }
	}
}
