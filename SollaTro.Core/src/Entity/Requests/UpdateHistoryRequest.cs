/*
 * One history entry: user, integer action, content, extension, path, version, job id, folder flag,
 * size and status; CreateAt is a long, not a DateTime.
 */
namespace SollaTro.Core.Entity.Requests
{
	public class UpdateHistoryRequest : BaseRequest
	{
		public string UserId { get; set; }

		public string UserName { get; set; }

		public int Action { get; set; }

		public string Content { get; set; }

		public string Extension { get; set; }

		public string CurrentPath { get; set; }

		public string Version { get; set; }

		public long CreateAt { get; set; }

		public string JobId { get; set; }

		public bool IsFolder { get; set; }

		public long Size { get; set; }
		
		public int Status { get; set; }
	}
}
