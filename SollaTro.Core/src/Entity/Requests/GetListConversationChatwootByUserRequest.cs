/*
 * Page index and size, plus an optional date filter, for listing a user's chat conversations.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class GetListConversationChatwootByUserRequest : BaseRequest
	{
		public int PageIndex { get; set; }

		public int PageSize { get; set; }

		public DateTime? FilterDate { get; set; }
	}
}
