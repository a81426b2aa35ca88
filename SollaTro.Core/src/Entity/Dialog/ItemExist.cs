/*
 * Holds a Name and NewName pair like FolderExist, plus an IsFolder flag.
 */
namespace SollaTro.Core.Entity.Dialog;

public class ItemExist
{
    public string Name { get; set; }
    public string NewName { get; set; }
    public bool IsFolder { get; set; }
}
