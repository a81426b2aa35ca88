/*
 * Two remote desktop protocol choices for a machine: Rdp and WebRtcDirect.
 */
namespace SollaTro.App.ViewModels.Main.Machine;

public enum RemoteDesktopProtocol
{
    Rdp,
    WebRtcDirect
}
