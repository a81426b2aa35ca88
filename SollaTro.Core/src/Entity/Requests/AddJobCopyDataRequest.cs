/*
 * Copy-job payload naming a source, whether it is a folder, and a destination, with no token
 * fields.
 */
namespace SollaTro.Core.Entity.Requests;

public class AddJobCopyDataRequest
{
    public string SourceFile { get; set; }
    public bool SourceIsFolder { get; set; }
    public string DestFile { get; set; }
}
