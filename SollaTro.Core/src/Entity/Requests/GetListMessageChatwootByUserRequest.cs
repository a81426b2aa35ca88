/*
 * Page index and size for listing a user's chat messages.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class GetListMessageChatwootByUserRequest : BaseRequest
	{
		public int PageIndex { get; set; }

		public int PageSize { get; set; }
	}
}
