/*
 * Full document record sent on create. It holds type, support team, status, texts, audit fields
 * and the optional Con conditions.
 */
using SollaTro.Core.Enums.SupportPanel;

namespace SollaTro.Core.Entity.Requests;

public class CreateDocumentRequest : BaseRequest
{
    public string Name { get; set; }
    public DocumentTypeEnum TypeObject { get; set; }
    public SupportTeamEnum TypeSupport { get; set; }
    public string? Description { get; set; }
    public string? Reason { get; set; }
    public string? Instruction { get; set; }
    public DateTime? CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public string? UpdatedBy { get; set; }
    /// <summary>
    /// These six Con fields mirror those in CheckExistDocumentRequest and FindDocumentRequest. Null
    /// leaves a condition unset.
    /// </summary>
    public bool? ConIpLocal { get; set; }
    public bool? ConRdpWan { get; set; }
    public bool? ConImageExist { get; set; }
    public int? ConMenuBoot { get; set; }
    public int? ConDuration { get; set; }
    public int? ConStatusMachine { get; set; }
    public DocumentStatusEnum Status { get; set; }
}
