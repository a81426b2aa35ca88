using SollaTro.Core;

namespace SollaTro.App.ViewModels.Main.Machine;

public static class RemoteConnectionFactory
{
    /// <summary>
    /// Null username, gateway hostname or domain become empty strings; a null gateway code stays
    /// null.
    /// </summary>
    public static RemoteDesktopConnectionInfo FromRdp(
        string host, int port, string username, bool isGateway, string gatewayHostname,
        string domain = "", string? gatewayCode = null)
        => new(host, port, username ?? string.Empty, isGateway, gatewayHostname ?? string.Empty,
               RemoteDesktopProtocol.Rdp, Domain: domain ?? string.Empty, GatewayCode: gatewayCode);

    /// <summary>
    /// The UDP port fills the port slot; gateway is always off and its hostname empty for streaming
    /// targets.
    /// </summary>
    public static RemoteDesktopConnectionInfo FromWebRtc(
        string address, int udpPort, string username, string sessionId, string token, long machineId,
        RemoteDesktopConnectionInfo? rdpFallback)
        => new(address, udpPort, username ?? string.Empty, false, string.Empty,
               RemoteDesktopProtocol.WebRtcDirect, sessionId, token, machineId, rdpFallback);

    /// <summary>
    /// Switches a WebRTC-direct connection target to its RDP fallback.
    /// A non-WebRTC input is returned unchanged. Without a fallback, the current target
    /// is reused with the RDP protocol and the WebRTC session data cleared.
    /// </summary>
    public static RemoteDesktopConnectionInfo UseRdpFallback(RemoteDesktopConnectionInfo current)
    {
        ArgumentNullException.ThrowIfNull(current);
        // Returning non-WebRTC input unchanged makes repeated calls harmless.
        if (current.Protocol != RemoteDesktopProtocol.WebRtcDirect) return current;
        // Prefer the prepared fallback; otherwise reuse the same host and port under RDP, clearing
        // session id, token and nested fallback so the result is never treated as WebRTC again.
        return current.RdpFallback ?? (current with
        {
            Protocol           = RemoteDesktopProtocol.Rdp,
            WebRtcSessionId    = null,
            WebRtcToken        = null,
            RdpFallback        = null,
        });
    }
}
