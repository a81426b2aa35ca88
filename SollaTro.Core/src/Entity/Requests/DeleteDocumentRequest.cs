/*
 * Request naming a document by integer Id and an optional Name.
 */
namespace SollaTro.Core.Entity.Requests;

public class DeleteDocumentRequest : BaseRequest
{
    public int  Id { get; set; }
    public string? Name { get; set; }
}
