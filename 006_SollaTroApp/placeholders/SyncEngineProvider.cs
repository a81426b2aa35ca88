// Build placeholder, compiled only while the transfer area (Services/Sync) is left out of the build:
// see SollaTro.App.csproj. It stands for Services/Sync/SyncEngineProvider.cs, which the token refresh
// tells about a new token; no sync engine runs before the transfer area joins. It goes then.
using SollaTro.Sync.Interface;

namespace SollaTro.App.Services.Sync;

public sealed class SyncEngineProvider : ISyncEngineProvider
{
    public ITalbemexSyncAppProvider Current => null!;

    public ITalbemexSyncAppProvider GetOrCreate() => throw new NotSupportedException("The sync engine joins with the transfer area.");

    public Task EnsureInitializedAsync() => Task.CompletedTask;

    public void Reset() { }

    public void UpdateTokenIfLive(string token) { }
}
