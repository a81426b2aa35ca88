/*
 * Identifies the attachment to view by a string id.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class ViewAttachmentByIdRequest : BaseRequest { public string Id { get; set; } }
}
