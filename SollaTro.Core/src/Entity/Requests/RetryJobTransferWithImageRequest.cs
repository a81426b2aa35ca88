/*
 * Identifies the image transfer job to retry by integer id.
 */
using SollaTro.Core.Enums.Sync;


namespace SollaTro.Core.Entity.Requests
{
	public class RetryJobTransferWithImageRequest : BaseRequest
	{
		public int JobId { get; set; }
	}
}
