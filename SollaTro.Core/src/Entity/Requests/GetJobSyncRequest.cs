/*
 * Empty BaseRequest subtype for fetching sync jobs; it declares no fields.
 */
using SollaTro.Core.Enums.Sync;


namespace SollaTro.Core.Entity.Requests
{
	public class GetJobSyncRequest : BaseRequest
	{
		
	}
}
