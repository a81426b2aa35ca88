/*
 * Holds the title, message and icon of a one-button alert. Initialize fills them before the dialog
 * is shown, and the OK command closes the dialog with true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.ViewModels.DialogsCommon;

public sealed partial class AlertDialogViewModel : DialogViewModelBase<bool>
{
    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private string _message = string.Empty;

    /// <summary>
    /// Changing Icon also raises a change notice for IconResourceKey, so a bound icon image follows
    /// it; the default is Warning.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IconResourceKey))]
    private DialogIcon _icon = DialogIcon.Warning;

    public string IconResourceKey => Icon.ResourceKey();

    public override bool CanLightDismiss => true;

    public void Initialize(string title, string message, DialogIcon icon = DialogIcon.Warning)
    {
        Title = title;
        Message = message;
        Icon = icon;
    }

    [RelayCommand]
    private void Ok() => Close(true);
}
