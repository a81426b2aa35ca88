using System.ComponentModel;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.App.Services.Session;

/// <summary>
/// INotifyPropertyChanged lets bindings and the router react when IsLoggedIn flips, for example
/// after ClearSession.
/// </summary>
public interface ISessionService : INotifyPropertyChanged
{
    bool IsLoggedIn { get; }
    string UserId { get; }
    string Username { get; }
    string AccessToken { get; }
    /// <summary>
    /// Kept in memory with the rest of the session; ClearSession drops it, while the disk save
    /// stays.
    /// </summary>
    string Password { get; }
    EnumTranferServerType TransferType { get; }
    string RefreshToken { get; }
    /// <summary>
    /// Nullable: SetSession and UpdateTokens both accept a null expiry, so readers must handle an
    /// unknown expiry.
    /// </summary>
    DateTimeOffset? AccessTokenExpiresAt { get; }

    /// <summary>
    /// Monotonic per-login token, bumped by every SetSession / UpdateTokens — including the silent session
    /// restore (TryRestoreSession). Lets work started in an earlier session detect that the session has
    /// since changed and skip instead of acting on behalf of a different session.
    /// </summary>
    long Generation { get; }

    /// <summary>
    /// Refresh token and expiry are optional here, unlike UpdateTokens, which requires a refresh
    /// token. Every call bumps Generation.
    /// </summary>
    void SetSession(string userId, string username, string password, string accessToken, EnumTranferServerType transferType, string? refreshToken = null, DateTimeOffset? accessTokenExpiresAt = null);

    /// <summary>
    /// Refreshed-token fields only (the background token refresh) — keeps UserId (stable per
    /// session) out of the login-time SetSession round-trip.
    /// </summary>
    void UpdateTokens(string accessToken, string refreshToken, DateTimeOffset? accessTokenExpiresAt);

    /// <summary>
    /// Updates just the transport type (used where the user changes storage mode at a point where no full
    /// login/token round-trip has happened yet).
    /// </summary>
    void SetTransferType(EnumTranferServerType transferType);

    /// <summary>
    /// Wipes only the IN-MEMORY session (leaves the disk credential save untouched — the user may come back).
    /// Clearing drops to IsLoggedIn=false so the router lands on the Starter page without exiting the app.
    /// </summary>
    void ClearSession();

    /// <summary>
    /// Restores the previous session from the OS credential store (DPAPI/Keychain) if one exists.
    /// Returns true on success — the user is logged back in without re-typing credentials.
    /// Returns false (and clears any stale disk save) when no valid session is available.
    /// </summary>
    bool TryRestoreSession();

    /// <summary>
    /// The last saved username (read-only peek at the disk save — no session is restored). Lets the
    /// login form pre-fill that username when no session restored.
    /// Null when there's no prior session to prefill from.
    /// </summary>
    string? PeekSavedUsername();

    /// <summary>
    /// Deletes the saved auto-relogin data wholesale — used when the user logged in under a DIFFERENT
    /// username, so the next launch's TryRestoreSession doesn't target the previous user instead of the
    /// one actually logged in now.
    /// </summary>
    void ForgetSavedUsername();
}
