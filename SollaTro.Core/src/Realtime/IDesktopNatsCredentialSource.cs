using TalbeMex.Core;

namespace SollaTro.Core.Realtime;

/// <summary>
/// Provides desktop NATS credentials using the current user access token.
/// </summary>
public interface IDesktopNatsCredentialSource
{
    /// <summary>
    /// Exchanges the user's access token for a session used by ConnectAsync.
    /// </summary>
    Task<DesktopNatsSession> GetAsync(string accessToken, CancellationToken cancellationToken = default);
}
