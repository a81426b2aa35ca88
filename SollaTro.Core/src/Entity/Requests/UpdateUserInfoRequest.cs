/*
 * Updates a user's image threshold, Zthreshold, Ythreshold and sync status, keyed by user id.
 */
using SollaTro.Core.Enums.Sync;


namespace SollaTro.Core.Entity.Requests
{
	public class UpdateUserInfoRequest : BaseRequest
	{
		public string UserId { get; set; }

		public int ImageThreshold { get; set; }

		public long Zthreshold { get; set; }

		public long Ythreshold { get; set; }

		public SyncStatus SyncStatus { get; set; }
	}
}
