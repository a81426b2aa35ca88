/*
 * Plain holder for a folder's source path, target paths and emptiness flag, with no behaviour of
 * its own.
 */
namespace SollaTro.Core.Dto.Content.Tasks
{
    public class TaskDetailFolderDto
    {
        public string Path { get; set; }
        public string TargetPath { get; set; }
        public string TargetPathRaw { get; set; }
        public bool IsEmpty { get; set;}
    }
}
