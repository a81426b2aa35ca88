/*
 * Carries the network type to set.
 */
using SollaTro.Core.Enums.User;


namespace SollaTro.Core.Entity.Requests
{
	public class UpdateTypeNetworkRequest : BaseRequest
	{
		public NetworkType TypeNetwork { get; set; }
	}
}
