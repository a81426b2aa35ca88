/*
 * Icon kinds a dialog can show, from CONFIRM (0) to ERROR (4).
 */
namespace SollaTro.Core.Enums.Dialog;

public enum TypeIconDialogEnum
{
    CONFIRM,
    INFO,
    SUCCESS,
    WARNING,
    ERROR
}
