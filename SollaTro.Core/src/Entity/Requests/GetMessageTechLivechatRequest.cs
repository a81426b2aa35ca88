/*
 * Pages through a user's technician chat messages by user name.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class GetMessageTechLivechatRequest : BaseRequest
	{
		public string UserName { get; set; }
		public int PageIndex { get; set; }
		public int PageSize { get; set; }
	}
}
