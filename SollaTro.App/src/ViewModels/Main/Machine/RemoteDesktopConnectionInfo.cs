
/*
 * Immutable remote desktop connection details, compared by value.
 */
namespace SollaTro.App.ViewModels.Main.Machine;

/// <summary>
/// RdpFallback can hold another instance, so these records can form a chain.
/// </summary>
public sealed record RemoteDesktopConnectionInfo(
    string Host,
    int Port,
    string Username,
    bool IsGateway,
    string GatewayHostname,
    RemoteDesktopProtocol Protocol = RemoteDesktopProtocol.Rdp,
    string? WebRtcSessionId = null,
    string? WebRtcToken = null,
    long MachineId = 0,
    RemoteDesktopConnectionInfo? RdpFallback = null,
    string Domain = "",
    string? GatewayCode = null);
