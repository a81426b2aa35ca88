/*
 * Carries a version string and a data string for tracking.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class TrackingRequest : BaseRequest
	{
		public string Version { get; set; }

		public string Data { get; set; }
	}
}
