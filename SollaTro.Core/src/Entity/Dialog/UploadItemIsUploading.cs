/*
 * Lists paths in ListPathIsUploading, with a TotalItem count that is set on its own and not from
 * the list.
 */
namespace SollaTro.Core.Entity.Dialog;

public class UploadItemIsUploading
{
    public List<string> ListPathIsUploading { get; set; }

    public int TotalItem { get; set; }
}
