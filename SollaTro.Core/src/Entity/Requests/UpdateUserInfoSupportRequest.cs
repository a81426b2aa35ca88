/*
 * Client details for a user: app version, last heartbeat time, the address strings IpV25, IpV20
 * and IpV5, and three MAC slots.
 */
using SollaTro.Core.Enums;


namespace SollaTro.Core.Entity.Requests
{
	public class UpdateUserInfoSupportRequest : BaseRequest
	{
		public string UserId { get; set; }

		public string AppVersion { get; set; }

		public DateTime LastHeartBeat { get; set; }

		public string IpV25 { get; set; }
		
		public string IpV20 { get; set; }
		
		public string IpV5 { get; set; }

		public string Mac1 { get; set; }

		public string Mac2 { get; set; }

		public string Mac3 { get; set; }
	}
}
