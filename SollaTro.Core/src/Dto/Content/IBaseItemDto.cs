/*
 * Shape of an item listed by the explorer: identity, icon and name, item and drive type, path, raw
 * and human-readable size and type, and optional dates.
 */
using SollaTro.Core.Enums.Explorer;

namespace SollaTro.Core.Dto.Content;

public interface IBaseItemDto
{
    string Id { get; set; }
    string Icon { get; set; }
    string Name { get; set; }
    string ParentName { get; set; }
    TypeItemEnum TypeItem { get; set; }
    DriveEnum DriveType { get; set; }
    string Path { get; set; }
    long Size { get; set; }
    string FileExtension { get; set; }
    string FileTypeHumanReadable { get; set; }
    string SizeHumanReadable { get; set; }
    DateTime? DateModified { get; set; }
    DateTime? DateCreated { get; set; }
}
