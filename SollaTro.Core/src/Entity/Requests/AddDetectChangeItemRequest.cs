/*
 * Request carrying a user id, optional content and a parent path, plus the inherited token fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class AddDetectChangeItemRequest : BaseRequest
{
    public string UserId { get; set; }
    public string? Content { get; set; }
    public string ParentPath { get; set; }
}
