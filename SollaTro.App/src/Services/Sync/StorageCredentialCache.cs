/*
 * Caches one temporary object-storage session fetched from the API with the user's access token
 * and reuses it until it is within five minutes of expiry. Current holds a lock across the check
 * and the fetch and blocks synchronously on the async source, so concurrent callers wait for a
 * single fetch. Credentials wraps the session keys as AWS SDK ImmutableCredentials, and Clear
 * forces the next call to fetch again.
 */
using TalbeMex.Core;
using SollaTro.App.Services.Session;
using SollaTro.Core.Realtime;
using Amazon.Runtime;

namespace SollaTro.App.Services.Sync;

/// <summary>
/// Provides and refreshes temporary object-storage credentials.
/// </summary>
public sealed class StorageCredentialCache
{
    private readonly ISessionService _session;
    private readonly ApiStorageCredentialSource _source = new();
    private readonly object _gate = new();
    private DesktopStorageSession? _current;

    public StorageCredentialCache(ISessionService session) => _session = session;

    public DesktopStorageSession Current()
    {
        lock (_gate)
        {
            // Example: a session expiring at 12:10 is reused at 12:04 and refetched from 12:05 on.
            if (_current != null && _current.ExpiresAt > DateTimeOffset.UtcNow.AddMinutes(5))
                return _current;
            var jwt = _session.AccessToken;
            if (string.IsNullOrWhiteSpace(jwt))
                throw new InvalidOperationException("Sign in before using object storage.");
            // If the source returns null this throws before assigning, so _current keeps its
            // previous value.
            _current = _source.GetAsync(jwt).GetAwaiter().GetResult()
                ?? throw new InvalidOperationException("Object storage credentials are not available.");
            return _current;
        }
    }

    public ImmutableCredentials Credentials()
    {
        var session = Current();
        return new ImmutableCredentials(session.AccessKeyId, session.SecretAccessKey, session.SessionToken);
    }

    public void Clear()
    {
        lock (_gate)
            _current = null;
    }
}
