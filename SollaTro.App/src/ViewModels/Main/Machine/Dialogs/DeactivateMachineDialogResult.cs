/*
 * Immutable record carrying a single flag that reports whether deactivation occurred.
 */
namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

public sealed record DeactivateMachineDialogResult(bool Deactivated);
