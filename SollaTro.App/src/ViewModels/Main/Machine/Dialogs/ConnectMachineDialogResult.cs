namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// The connection the connect dialog settled on; the caller opens a remote desktop tab with it.
/// </summary>
public sealed record ConnectMachineDialogResult(RemoteDesktopConnectionInfo Connection);
