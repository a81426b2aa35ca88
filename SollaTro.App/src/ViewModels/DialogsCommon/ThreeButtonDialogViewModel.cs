/*
 * Backs a dialog with three choices, Primary, Secondary and Sub, each closing the dialog with the
 * matching ThreeButtonDialogChoice value. Initialize sets the title, message, all three button
 * labels and the icon, which defaults to Warning.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.ViewModels.DialogsCommon;

public sealed partial class ThreeButtonDialogViewModel : DialogViewModelBase<ThreeButtonDialogChoice>
{
    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private string _message = string.Empty;

    [ObservableProperty]
    private string _primaryText = string.Empty;

    [ObservableProperty]
    private string _secondaryText = string.Empty;

    [ObservableProperty]
    private string _subText = string.Empty;

    /// <summary>
    /// IconResourceKey is recomputed from Icon through ResourceKey, and this attribute raises its
    /// change notice whenever Icon changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IconResourceKey))]
    private DialogIcon _icon = DialogIcon.Warning;

    public string IconResourceKey => Icon.ResourceKey();

    public override bool CanLightDismiss => true;

    /// <summary>
    /// No label falls back to localized text here: each string is stored as given, so an empty
    /// label stays empty.
    /// </summary>
    public void Initialize(string title, string message, string primaryText, string secondaryText, string subText, DialogIcon icon = DialogIcon.Warning)
    {
        Title = title;
        Message = message;
        PrimaryText = primaryText;
        SecondaryText = secondaryText;
        SubText = subText;
        Icon = icon;
    }

    [RelayCommand]
    private void Primary() => Close(ThreeButtonDialogChoice.Primary);

    [RelayCommand]
    private void Secondary() => Close(ThreeButtonDialogChoice.Secondary);

    [RelayCommand]
    private void Sub() => Close(ThreeButtonDialogChoice.Sub);
}
