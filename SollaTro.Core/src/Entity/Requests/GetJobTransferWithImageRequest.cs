/*
 * Identifies the machine whose image transfer job is requested.
 */
using SollaTro.Core.Enums.Sync;


namespace SollaTro.Core.Entity.Requests
{
	public class GetJobTransferWithImageRequest : BaseRequest
	{
		public long MachineId { get; set; }
	}
}
