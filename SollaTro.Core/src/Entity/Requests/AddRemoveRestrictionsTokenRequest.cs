/*
 * Request naming one domain or IP address, plus the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class AddRemoveRestrictionsTokenRequest : BaseRequest
{
    public string DomainOrIp { get; set; }
}
