/*
 * Declares the three results of posting a sync job for a path under an access token, and a source
 * exposing a user id and an Ensure call that takes a force flag.
 */
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;

namespace SollaTro.Sync
{
    public enum SyncHistoryPostResult
    {
        Accepted = 0,
        Unauthorized = 1,
        Failed = 2,
    }

    public interface ISyncInputJobPoster
    {
        SyncHistoryPostResult Post(string accessToken, string path);
    }

    public interface ISyncJobTokenSource
    {
        string UserId { get; }

        string Ensure(bool force);
    }
}
