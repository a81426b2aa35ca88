/*
 * Sets the size of the history entry for one job id.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class UpdateSizeHistoryRequest : BaseRequest
	{
		public string JobId { get; set; }

		public long Size { get; set; }
	}
}
