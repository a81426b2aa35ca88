/*
 * Names one changed entry by name and path, with IsFolder telling a folder from a file.
 */
namespace SollaTro.Core.Entity.Sync
{
    public class ContentDetectChange
    {
        public string Name { set; get; }
        public string Path { set; get; }
        public bool IsFolder { set; get; }
    }
}
