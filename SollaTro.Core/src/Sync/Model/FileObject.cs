/*
 * Describes one synced file or folder record: local and parent ids, owner, name, extension,
 * description, path, size, child-folder flag and optional timestamps. Status starts as NORMAL, so
 * new instances need no explicit status.
 */
using System;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Core.Sync.Model
{
    public class FileObject
    {
        public string? LocalId { get; set; }
        public string? ParentId { get; set; }
        public string? UserId { get; set; }
        public string? Name { get; set; }
        public string? ExtensionName { get; set; }
        public string? Description { get; set; }
        public string? Path { get; set; }
        public long Size { get; set; }
        public bool IsFolder { get; set; }
        public bool HaveChildFolder { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? LastModified { get; set; }
        public EnumStatusFileObject Status { get; set; } = EnumStatusFileObject.NORMAL;
    }
}
