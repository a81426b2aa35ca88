/*
 * Request with a single Identify string, which holds a user or a machine, plus the token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class CheckUserOrMachineRequest : BaseRequest
{
    public string Identify { get; set; }
}
