/*
 * Stores one chat message's content, the user and technician names, the IsUser and IsTech flags
 * and an integer type.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class InsertMessageTechLivechatRequest : BaseRequest
	{
		public string UserName { get; set; }
		public string TechName { get; set; }
		public bool IsUser { get; set; }
		public bool IsTech { get; set; }
		public string Content { get; set; }
		public int Type { get; set; }
	}
}
