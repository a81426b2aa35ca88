namespace TalbeMex.Core;

/// <summary>
/// Machine command codes. Fixed numbers with gaps at 5 and 7.
/// </summary>
public enum MachineCommandCode
{
    Create = 0,
    Boot = 1,
    Shutdown = 2,
    Remove = 3,
    Restart = 4,
    Reset = 6,
    Clone = 8,
}
