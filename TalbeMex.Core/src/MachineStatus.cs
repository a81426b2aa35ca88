namespace TalbeMex.Core;

/// <summary>
/// Machine state codes; the numbers are the server's (sparse, e.g. Creating is 32773). Both spellings the
/// callers use stand as aliases of one value. Deploying and DISPOSED have no server number in this
/// repository; they take free values.
/// </summary>
public enum MachineStatus
{
    Error = 1,
    Running = 2,
    ShutDown = 3,
    Saved = 6,
    OffForClone = 8,
    Starting = 10,
    Reset = 11,
    Restarting = 12,
    Processing = 13,
    Deploying = 14,
    DISPOSED = 15,
    Creating = 32773,
    ShuttingDown = 99999,
    NoSupport = 100000,
}
