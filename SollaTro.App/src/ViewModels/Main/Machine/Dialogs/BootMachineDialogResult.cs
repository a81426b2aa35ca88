/*
 * Returns one immutable flag saying whether the dialog booted the machine.
 */
namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// Being a record, two results with the same flag compare equal.
/// </summary>
public sealed record BootMachineDialogResult(bool Booted);
