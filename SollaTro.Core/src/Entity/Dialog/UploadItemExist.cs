/*
 * Lists existing paths, with a TotalItem count that is set on its own and not from the list
 * length.
 */
namespace SollaTro.Core.Entity.Dialog;

public class UploadItemExist
{
    public List<string> ListPathExist { get; set; }

    public int TotalItem { get; set; }
}
