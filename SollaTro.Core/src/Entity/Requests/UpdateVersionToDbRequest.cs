/*
 * A version string and an integer app OS type.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class UpdateVersionToDbRequest : BaseRequest
	{
		public string Version { get; set; }

		public int AppOsType { get; set; }
	}
}
