/*
 * Holds one file or folder entry's name, path, size, and creation and modification values as plain
 * integers.
 */
namespace SollaTro.Core.Sync.Model
{
    public class DetailFileHistory
    {
        public string? Name { get; set; }
        public string? Path { get; set; }
        public long Size { get; set; }
        public long Created { get; set; }
        public long LastModify { get; set; }
        public bool IsFolder { get; set; }
    }
}
