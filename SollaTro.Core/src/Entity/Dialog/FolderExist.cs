/*
 * Holds two strings, a folder's current Name and a NewName.
 */
namespace SollaTro.Core.Entity.Dialog;

public class FolderExist
{
    public string Name { get; set; }
    public string NewName { get; set; }
}
