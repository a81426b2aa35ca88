/*
 * Plain chat message payload that, unlike its neighbours, does not derive from BaseRequest.
 */
namespace SollaTro.Core.Entity.Requests;

public class SaveMessageLiveChatRequest
{
    public string email { get; set; }
    public int roomId { get; set; }
    public string msg { get; set; }
}
