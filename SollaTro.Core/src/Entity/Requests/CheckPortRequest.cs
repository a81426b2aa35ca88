/*
 * Request carrying a list of port numbers, plus the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class CheckPortRequest: BaseRequest
{
   public List<int> ListPort { get; set; }
}
