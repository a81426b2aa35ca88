/*
 * Keeps a signed-in session's access token fresh and ends the session when refreshing is refused.
 * Start runs a background loop that asks SessionTokenRefreshDecision whether to wait, refresh now
 * or sign out. The loop, the network-reconnect handler, and the synchronous checks used before
 * sync jobs and uploads all refresh through TryRefreshOnce. That method serializes attempts on a
 * lock and records the outcome in _lastRefresh. On success it hands the new token to the session,
 * sync engine and realtime connection, then flushes sync jobs. Sign-out is requested with a
 * message sent on the UI thread.
 */
using SollaTro.App.Services.Sync;
using SollaTro.Core.Auth;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Realtime;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using SollaTro.App.Messaging;
using System.Net.NetworkInformation;

namespace SollaTro.App.Services.Session;

public sealed class SessionTokenRefreshService : IDisposable
{
    private readonly ISessionService _session;
    private readonly IUserManager _users;
    private readonly IRealtimeService _realtime;
    private readonly ISyncEngineProvider _engine;
    private readonly SollaTro.Sync.SyncInputJobCoordinator _syncJobs;
    private readonly ILogger<SessionTokenRefreshService> _logger;
    /// <summary>
    /// Serializes refresh attempts so two callers never send the same refresh token at once; a
    /// second caller waits, then refreshes with whatever token the first stored.
    /// </summary>
    private readonly object _refreshGate = new();
    /// <summary>
    /// Outcome of the latest attempt, read after TryRefreshOnce returns to choose between signing
    /// out and retrying; it is written under the lock but read outside it.
    /// </summary>
    private SessionTokenRefreshResult? _lastRefresh;
    /// <summary>
    /// Cancels the loop started by the latest Start; null while stopped.
    /// </summary>
    private CancellationTokenSource? _cts;

    public SessionTokenRefreshService(
        ISessionService session,
        IUserManager users,
        IRealtimeService realtime,
        ISyncEngineProvider engine,
        SollaTro.Sync.SyncInputJobCoordinator syncJobs,
        ILogger<SessionTokenRefreshService> logger)
    {
        _session = session;
        _users = users;
        _realtime = realtime;
        _engine = engine;
        _syncJobs = syncJobs;
        _logger = logger;
    }

    /// <summary>
    /// Sync cannot start without a valid access token. Refresh now if near expiry.
    /// Returns null when no usable token could be obtained; requests sign-out when the session is revoked.
    /// </summary>
    public string? EnsureForSyncJob(bool force)
    {
        var now = DateTimeOffset.UtcNow;
        // force skips the usability check, so the caller gets a refresh even when the current
        // token still looks valid.
        if (!force && SessionTokenRefreshDecision.AccessTokenUsable(now, _session.AccessToken, _session.AccessTokenExpiresAt))
            return _session.AccessToken;

        if (TryRefreshOnce())
            return _session.AccessToken;

        // Only a refusal flagged ShouldSignOut ends the session; a transient failure just returns
        // null and keeps the user signed in.
        if (_lastRefresh?.ShouldSignOut == true)
            RequestSignOut();
        return null;
    }

    /// <summary>
    /// Validates the session before starting a file upload.
    /// Refreshes a near-expired token; otherwise requests sign-out and returns false.
    /// </summary>
    public bool TryEnsureFreshSessionForUpload()
    {
        if (SessionTokenRefreshDecision.AccessTokenUsable(DateTimeOffset.UtcNow, _session.AccessToken, _session.AccessTokenExpiresAt))
            return true;
        if (TryRefreshOnce())
            return true;

        // Unlike EnsureForSyncJob, any failed refresh here, transient or not, requests sign-out.
        RequestSignOut();
        return false;
    }

    /// <summary>
    /// Synchronous session check. Refreshes near-expiry tokens once and reports
    /// whether the session can stay open.
    /// </summary>
    public SessionKeepResult EnsureValidSession()
    {
        var action = SessionTokenRefreshDecision.Next(
            DateTimeOffset.UtcNow,
            _session.AccessToken,
            _session.RefreshToken,
            _session.AccessTokenExpiresAt);

        // Any decision other than Wait or RefreshNow counts as invalid.
        return action switch
        {
            SessionTokenRefreshAction.Wait => SessionKeepResult.Ready,
            SessionTokenRefreshAction.RefreshNow => EvaluateRefresh(),
            _ => SessionKeepResult.Invalid,
        };
    }

    public void Start()
    {
        // Stopping first keeps repeated Start calls from leaving an older loop running or
        // subscribing the network handler twice.
        Stop();
        if (!_session.IsLoggedIn)
            return;

        NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;

        var cts = new CancellationTokenSource();
        _cts = cts;
        // The loop captures its own token, so Stop still cancels it after _cts has been cleared or
        // replaced.
        _ = Task.Run(() => LoopAsync(cts.Token));
    }

    public void Stop()
    {
        NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
        _cts?.Cancel();
        _cts = null;
    }

    public void Dispose() => Stop();

    private async Task LoopAsync(CancellationToken cancellationToken)
    {
        // Also exits once the session is logged out elsewhere, since IsLoggedIn is rechecked on
        // every pass.
        while (!cancellationToken.IsCancellationRequested && _session.IsLoggedIn)
        {
            var now = DateTimeOffset.UtcNow;
            var action = SessionTokenRefreshDecision.Next(
                now,
                _session.AccessToken,
                _session.RefreshToken,
                _session.AccessTokenExpiresAt);

            switch (action)
            {
                case SessionTokenRefreshAction.Wait:
                {
                    var delay = SessionTokenRefreshDecision.DelayUntilNext(
                        now,
                        _session.AccessToken,
                        _session.RefreshToken,
                        _session.AccessTokenExpiresAt);
                    // A zero or negative delay skips waiting and re-evaluates at once.
                    if (delay > TimeSpan.Zero)
                    {
                        try
                        {
                            await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
                        }
                        catch (OperationCanceledException)
                        {
                            return;
                        }
                    }
                    break;
                }

                case SessionTokenRefreshAction.RefreshNow:
                {
                    var keep = EvaluateRefresh();
                    if (keep == SessionKeepResult.Invalid)
                    {
                        RequestSignOut();
                        return;
                    }
                    // Stay logged in: back off before retrying after transient failures.
                    if (!(_lastRefresh?.Succeeded ?? false))
                    {
                        try
                        {
                            await Task.Delay(SessionTokenRefreshDecision.RetryDelay, cancellationToken)
                                .ConfigureAwait(false);
                        }
                        catch (OperationCanceledException)
                        {
                            return;
                        }
                    }
                    break;
                }

                // Any other decision ends both the session and the loop.
                default:
                    RequestSignOut();
                    return;
            }
        }
    }

    private SessionKeepResult EvaluateRefresh()
    {
        var refreshSucceeded = TryRefreshOnce();
        // Combines whether the refresh worked, whether the current token is still unexpired,
        // whether the server refused, and whether a refresh token remains.
        return SessionStartupPolicy.AfterRefresh(
            refreshSucceeded,
            TokenStillUsable(),
            _lastRefresh?.ShouldSignOut == true,
            !string.IsNullOrWhiteSpace(_session.RefreshToken));
    }

    private void OnNetworkAvailabilityChanged(object? sender, NetworkAvailabilityEventArgs e)
    {
        if (!e.IsAvailable || !_session.IsLoggedIn)
            return;

        _logger.LogInformation("Network is available; retrying access token refresh.");
        // Runs the synchronous refresh on the thread pool so the network event is not blocked;
        // exceptions are logged instead of being lost.
        _ = Task.Run(() =>
        {
            try
            {
                TryRefreshOnce();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Access token refresh after reconnect failed.");
            }
        });
    }

    /// <summary>
    /// One refresh attempt with rotation lock. Returns false on failure;
    /// sets <see cref="_lastRefresh"/> with <see cref="SessionTokenRefreshResult.ShouldSignOut"/>.
    /// </summary>
    private bool TryRefreshOnce()
    {
        string? newAccess = null;
        lock (_refreshGate)
        {
            // Without a refresh token no refresh is possible, so the outcome is recorded as
            // requiring sign-out.
            if (string.IsNullOrWhiteSpace(_session.RefreshToken))
            {
                _lastRefresh = new SessionTokenRefreshResult { ShouldSignOut = true };
                return false;
            }

            try
            {
                var data = _users.HandleRefreshToken(new RefreshTokenRequest
                {
                    RefreshToken = _session.RefreshToken,
                });
                _lastRefresh = SessionTokenRefreshResult.From(data);

                if (!_lastRefresh.Succeeded)
                {
                    if (_lastRefresh.ShouldSignOut)
                        _logger.LogInformation("Access token refresh refused; session will end.");
                    else
                        _logger.LogWarning("Access token refresh failed transiently; keeping session.");
                    return false;
                }

                // The session stores the new tokens first, so the engine and realtime calls below
                // use the same access token the session now holds.
                _session.UpdateTokens(
                    _lastRefresh.AccessToken!,
                    _lastRefresh.RefreshToken,
                    _lastRefresh.ExpiresAt);
                _engine.UpdateTokenIfLive(_lastRefresh.AccessToken!);
                // The reconnect is not awaited; the refresh completes without waiting for the
                // realtime connection.
                _ = _realtime.ConnectAsync(_session.UserId ?? string.Empty, _lastRefresh.AccessToken!);
                _logger.LogInformation("Access token refreshed for {User}", _session.Username);
                newAccess = _lastRefresh.AccessToken;
            }
            catch (Exception ex)
            {
                _lastRefresh = new SessionTokenRefreshResult
                {
                    ShouldSignOut = SessionTokenRefreshResult.IsAuthFailure(ex),
                };
                _logger.LogWarning(ex, "Access token refresh failed.");
                return false;
            }
        }

        if (newAccess is null)
            return false;

        // Flush runs after the lock is released, so whatever it triggers does not hold
        // _refreshGate.
        _syncJobs.Flush();
        return true;
    }

    private bool TokenStillUsable()
    {
        var expiry = SessionTokenRefreshDecision.ResolveExpiry(
            _session.AccessToken,
            _session.AccessTokenExpiresAt);
        // A missing resolved expiry counts as unusable, as does one at or before now.
        return expiry is not null && expiry.Value > DateTimeOffset.UtcNow;
    }

    private static void RequestSignOut()
    {
        // WeakReferenceMessenger delivers on the sending thread, so off-UI-thread calls post the
        // send to make recipients run on the UI thread.
        if (Dispatcher.UIThread.CheckAccess())
            WeakReferenceMessenger.Default.Send(new SignOutRequestedMessage(true));
        else
            Dispatcher.UIThread.Post(() => WeakReferenceMessenger.Default.Send(new SignOutRequestedMessage(true)));
    }
}
