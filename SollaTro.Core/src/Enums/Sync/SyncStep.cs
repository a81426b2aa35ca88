/*
 * Sync phases; Analyzing is 0, the default starting value.
 */
namespace SollaTro.Core.Enums.Sync;

public enum SyncStep
{
    Analyzing,
    Transfering, // aka download/upload
    Completed,
    Timeout,
    Killed,
    Hang
}
