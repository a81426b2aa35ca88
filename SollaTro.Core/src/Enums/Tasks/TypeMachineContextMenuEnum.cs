/*
 * Machine context-menu actions in declaration order, from RESET 0 through ACTIVATE_LICENSE 11.
 */
namespace SollaTro.Core.Enums.Tasks;

public enum TypeMachineContextMenuEnum
{
    RESET,
    FIXED_RENTAL,
    CLONE,
    SNAPSHOT,
    CHANGE_PACKAGE,
    REMOVE,
    RENEWAL,
    DEACTIVE,
    SETTINGS,
    OPEN_PORT,
    DOWNLOAD_RDP,
    ACTIVATE_LICENSE
}
