/*
 * Backs a yes/no confirmation dialog and maps dialog icons to resource key names. Initialize sets
 * the texts, icon and button layout flags before showing; Confirm closes with true and Cancel with
 * false. The two-argument overload uses the localized Yes/No labels, the Confirm icon and both
 * flags false.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.ViewModels.DialogsCommon;

public sealed partial class ConfirmDialogViewModel : DialogViewModelBase<bool>
{
    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private string _message = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IconResourceKey))]
    private DialogIcon _icon;

    [ObservableProperty]
    private string _confirmText = string.Empty;

    [ObservableProperty]
    private string _cancelText = string.Empty;

    [ObservableProperty]
    private bool _confirmIsDefault;

    [ObservableProperty]
    private bool _cancelOnRight;

    public string IconResourceKey => Icon.ResourceKey();

    public override bool CanLightDismiss => true;

    public void Initialize(string title, string message)
        => Initialize(title, message, null, null, DialogIcon.Confirm, false, false);

    public void Initialize(
        string title,
        string message,
        string? confirmText = null,
        string? cancelText = null,
        DialogIcon icon = DialogIcon.Confirm,
        bool confirmIsDefault = false,
        bool cancelOnRight = false)
    {
        Title = title;
        Message = message;
        // A null or empty label falls back to the localized Yes text, so passing an empty string
        // gives the same button as passing null; the cancel label below works the same way with
        // No.
        ConfirmText = string.IsNullOrEmpty(confirmText)
            ? LocalizationService.Instance["Dialogs.Common.Yes"]
            : confirmText;
        CancelText = string.IsNullOrEmpty(cancelText)
            ? LocalizationService.Instance["Dialogs.Common.No"]
            : cancelText;
        Icon = icon;
        ConfirmIsDefault = confirmIsDefault;
        CancelOnRight = cancelOnRight;
    }

    [RelayCommand]
    private void Confirm() => Close(true);

    [RelayCommand]
    private void Cancel() => Close(false);
}

/// <summary>
/// Info, Success, Warning and Error map to their own keys; Confirm and any value not listed fall
/// through to IconDialogConfirm.
/// </summary>
internal static class DialogIconExtensions
{
    public static string ResourceKey(this DialogIcon icon) => icon switch
    {
        DialogIcon.Info => "IconDialogInfo",
        DialogIcon.Success => "IconDialogSuccess",
        DialogIcon.Warning => "IconDialogWarning",
        DialogIcon.Error => "IconDialogError",
        _ => "IconDialogConfirm",
    };
}
