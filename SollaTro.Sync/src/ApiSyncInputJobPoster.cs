using SollaTro.Sync.Provider;

namespace SollaTro.Sync;

/// <summary>
/// Posts a sync-input job as the history entry ApiProvider.TryPostSyncInputJob sends, for the
/// account signed in at the time of the post.
/// </summary>
public sealed class ApiSyncInputJobPoster : ISyncInputJobPoster
{
    private readonly Func<string?> _userId;
    private readonly Func<string?> _username;

    public ApiSyncInputJobPoster(Func<string?> userId, Func<string?> username)
    {
        _userId = userId;
        _username = username;
    }

    public SyncHistoryPostResult Post(string accessToken, string path)
        => new ApiProvider(_userId() ?? string.Empty, _username() ?? string.Empty, accessToken).TryPostSyncInputJob(path);
}
