/*
 * Origin of an explorer request: folder tree, explorer view or breadcrumb.
 */
namespace SollaTro.Core.Enums.Explorer;
public enum RequestFromEnum
{
    TREE_FOLDER,
    EXPLORER,
    BREADCRUMB,
}
