/*
 * Machine id with its VHDX path and an optional download path.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class UpdateStorageImageRequest : BaseRequest
	{
		public long MachineId { get; set; }

		public string? DownloadPath { get; set; }

		public string VhdxPath { get; set; }
	}
}
