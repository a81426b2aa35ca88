namespace SollaTro.App.ViewModels.Main.Machine.Dialogs
{
    /// <summary>
    /// One row in the remote-desktop chooser dialog: a protocol and the label shown for it.
    /// </summary>
    public sealed record RemoteProtocolChoice(RemoteDesktopProtocol Protocol, string Label);
}
