/*
 * Sets the integer status of the history entry for one job id.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class UpdateStatusHistoryRequest : BaseRequest
	{
		public string JobId { get; set; }

		public int Status { get; set; }
	}
}
