/*
 * Storage size update for a user by type and output flag; UserName defaults to empty.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class UpdateStorageUsedRequest : BaseRequest
	{
		public string UserName { get; set; } = string.Empty;

		public long Size { get; set; }

		public int Type { get; set; }

		public bool Output { get; set; }
	}
}
