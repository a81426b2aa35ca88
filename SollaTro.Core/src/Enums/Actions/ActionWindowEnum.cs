/*
 * Window commands for minimize, maximize, restore down and close, numbered 0 to 3.
 */
namespace SollaTro.Core.Enums.Actions;

public enum ActionWindowEnum
{
    MINIMIZE = 0,
    MAXIMIZE = 1,
    RESTORE_DOWN = 2,
    CLOSE = 3,
}
