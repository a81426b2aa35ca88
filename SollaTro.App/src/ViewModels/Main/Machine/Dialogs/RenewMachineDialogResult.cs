namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>续费对话框结果。</summary>
public sealed record RenewMachineDialogResult(bool Success);
