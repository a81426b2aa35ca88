/*
 * Declares how callers obtain, initialize and reset a sync app provider, and hand it a new token
 * string.
 */
using SollaTro.Sync.Interface;

namespace SollaTro.App.Services.Sync;

public interface ISyncEngineProvider
{
    ITalbemexSyncAppProvider GetOrCreate();

    ITalbemexSyncAppProvider Current { get; }

    Task EnsureInitializedAsync();

    void Reset();

    void UpdateTokenIfLive(string token);
}
