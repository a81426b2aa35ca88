/*
 * Finds a document by type and the optional Con conditions. Each null condition is left unset,
 * with no name field.
 */
using SollaTro.Core.Enums.SupportPanel;

namespace SollaTro.Core.Entity.Requests;

public class FindDocumentRequest : BaseRequest
{
    public DocumentTypeEnum TypeObject { get; set; }
    public bool? ConIpLocal { get; set; }
    public bool? ConRdpWan { get; set; }
    public bool? ConImageExist { get; set; }
    public int? ConMenuBoot { get; set; }
    public int? ConDuration { get; set; }
    public int? ConStatusMachine { get; set; }
}
