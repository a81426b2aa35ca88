/*
 * Names one changed file or folder by name, path and folder flag.
 */
namespace SollaTro.Core.Sync.Model
{
    public class FileDetectChange
    {
        public string? Name { get; set; }
        public string? Path { get; set; }
        public bool IsFolder { get; set; }
    }
}
