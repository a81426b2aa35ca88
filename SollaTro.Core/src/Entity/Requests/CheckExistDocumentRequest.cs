/*
 * Looks up a document by name plus optional conditions. Each Con field is nullable, so it can be
 * left unset.
 */
namespace SollaTro.Core.Entity.Requests;

public class CheckExistDocumentRequest : BaseRequest
{
    public string Name { get; set; }
    public bool? ConIpLocal { get; set; }
    public bool? ConRdpWan { get; set; }
    public bool? ConImageExist { get; set; }
    public int? ConMenuBoot { get; set; }
    public int? ConDuration { get; set; }
    public int? ConStatusMachine { get; set; }
}
