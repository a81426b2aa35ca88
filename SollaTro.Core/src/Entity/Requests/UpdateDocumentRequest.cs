/*
 * Full document record for an update: name, document type, support team, text fields, audit
 * fields, condition fields and status.
 */
using SollaTro.Core.Enums.SupportPanel;

namespace SollaTro.Core.Entity.Requests
{
	public class UpdateDocumentRequest : BaseRequest
	{
		public int Id { get; set; }

		public string? Name { get; set; }

		public DocumentTypeEnum TypeObject { get; set; }

		public SupportTeamEnum TypeSupport { get; set; }

		public string? Description { get; set; }

		public string? Reason { get; set; }

		public string? Instruction { get; set; }

		/// <summary>
		/// Nullable audit timestamps and names, so callers may omit them.
		/// </summary>
		public DateTime? CreatedAt { get; set; }

		public DateTime? UpdatedAt { get; set; }

		public string? CreatedBy { get; set; }

		public string? UpdatedBy { get; set; }

		/// <summary>
		/// ConIpLocal through ConStatusMachine are all nullable, so each condition can be left
		/// unset.
		/// </summary>
		public bool? ConIpLocal { get; set; }

		public bool? ConRdpWan { get; set; }

		public bool? ConImageExist { get; set; }

		public int? ConMenuBoot { get; set; }

		public int? ConDuration { get; set; }

		public int? ConStatusMachine { get; set; }

		public DocumentStatusEnum Status { get; set; }
	}
}
