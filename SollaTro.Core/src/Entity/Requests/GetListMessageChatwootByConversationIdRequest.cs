/*
 * Page index and size for the messages of one conversation, named by a string id.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class GetListMessageChatwootByConversationIdRequest : BaseRequest
	{
		public int PageIndex { get; set; }

		public int PageSize { get; set; }

		public string ConversationId { get; set; }
	}
}
