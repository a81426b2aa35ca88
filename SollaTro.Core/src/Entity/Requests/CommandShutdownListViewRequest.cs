/*
 * Request naming one user by Username, plus the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class CommandShutdownListViewRequest : BaseRequest
{
    public string Username { get; set; }
}
