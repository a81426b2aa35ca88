/*
 * Holds the outcome a create-machine-details dialog reports when it closes.
 */
namespace SollaTro.App.ViewModels.Main.Machine.Dialogs
{
    /// <summary>
    /// Back defaults to false, so callers can pass only Created.
    /// </summary>
    public sealed record CreateMachineDetailsDialogResult(bool Created, bool Back = false);
}
