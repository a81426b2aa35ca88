using TalbeMex.Core;

namespace SollaTro.Core.Realtime;

/// <summary>
/// Transport-only adapter interface for the desktop NATS client.
/// </summary>
public interface IDesktopNatsConnection
{
    /// <summary>
    /// Opens the transport with credentials from a DesktopNatsSession.
    /// </summary>
    Task ConnectAsync(DesktopNatsSession session, CancellationToken cancellationToken = default);
    Task DisconnectAsync();
    /// <summary>
    /// The handler receives the subject string, the raw payload bytes and a cancellation token.
    /// </summary>
    Task SubscribeAsync(string subject, Func<string, ReadOnlyMemory<byte>, CancellationToken, Task> handler, CancellationToken cancellationToken = default);
    bool IsConnected { get; }
    /// <summary>
    /// Raised when the link drops outside a DisconnectAsync call.
    /// </summary>
    event EventHandler? ConnectionLost;
}
