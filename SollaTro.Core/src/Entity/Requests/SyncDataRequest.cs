/*
 * An integer sync type, user name and id strings, and one extra parameter.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class SyncDataRequest : BaseRequest
	{
		public int Type { get; set; }

		public string Username { get; set; }

		public string UserId { get; set; }

		public string Param1 { get; set; }
	}
}
