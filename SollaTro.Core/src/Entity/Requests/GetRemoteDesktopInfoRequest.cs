/*
 * Machine id plus an optional gateway for fetching remote desktop details.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class GetRemoteDesktopInfoRequest : BaseRequest
	{
		public long MachineId { get; set; }
		public string? ServerGateway { get; set; }
	}

}
