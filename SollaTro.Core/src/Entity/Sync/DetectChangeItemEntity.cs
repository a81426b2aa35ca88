/*
 * Pairs a content string with the parent path it belongs to.
 */
namespace SollaTro.Core.Entity.Sync
{
    public class DetectChangeItemEntity
    {
        public string Content { set; get; }
        public string ParentPath { set; get; }
    }
}
