/*
 * Describes one transfer entry: position index, its own and parent ids, source path, target path
 * with a raw form kept alongside, a count of existing versions, a folder flag, item and drive
 * kinds, and nullable per-file and per-folder task detail lists.
 */
using System.Collections.Generic;
using SollaTro.Core.Dto.Content.Tasks;
using SollaTro.Core.Enums.Explorer;

namespace SollaTro.Core.Sync.Model
{
    public class TransferObject
    {
        public int Index { get; set; }
        public string? Id { get; set; }
        public string? IdParent { get; set; }
        public string? Path { get; set; }
        public string? TargetPath { get; set; }
        public string? TargetPathRaw { get; set; }
        public int NumberVersionExist { get; set; }
        public bool IsFolder { get; set; }
        public TypeItemEnum TypeItem { get; set; }
        public DriveEnum DriveType { get; set; }
        public List<TaskDetailDto>? Detail { get; set; }
        public List<TaskDetailFolderDto>? DetailFolder { get; set; }
    }
}
