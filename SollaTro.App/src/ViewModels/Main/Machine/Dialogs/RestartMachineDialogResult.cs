namespace SollaTro.App.ViewModels.Main.Machine.Dialogs
{
    /// <summary>
    /// Result of a restart attempt: <c>true</c> → the restart request went through;
    /// <c>false</c> → the restart failed.
    /// </summary>
    public sealed record RestartMachineDialogResult(bool Restarted);
}
