/*
 * Hands the sync engine the session's user id and token refresh, resolving ISessionService and
 * SessionTokenRefreshService from the container on each call rather than holding them.
 */
using SollaTro.App.Services.Session;
using SollaTro.Sync;
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.Services.Sync;

/// <summary>Adapts the signed-in session's access token to SyncEngine.</summary>
public sealed class SessionSyncJobTokenSource : ISyncJobTokenSource
{
    private readonly IServiceProvider _services;
    public SessionSyncJobTokenSource(IServiceProvider services) => _services = services;
    public string UserId => _services.GetRequiredService<ISessionService>().UserId;
    /// <summary>
    /// force is passed straight through; the result, null included, is whatever EnsureForSyncJob
    /// returns.
    /// </summary>
    public string? Ensure(bool force) => _services.GetRequiredService<SessionTokenRefreshService>().EnsureForSyncJob(force);
}
