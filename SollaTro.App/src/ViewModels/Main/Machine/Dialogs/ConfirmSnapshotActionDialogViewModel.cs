using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>Asks before a snapshot is restored or removed; true when the user confirms.</summary>
public sealed partial class ConfirmSnapshotActionDialogViewModel : DialogViewModelBase<bool>
{
    [ObservableProperty] private string _title = string.Empty;
    [ObservableProperty] private string _message = string.Empty;

    public void Initialize(string title, string message)
    {
        Title = title;
        Message = message;
    }

    [RelayCommand]
    private void Confirm() => Close(true);

    [RelayCommand]
    private void Cancel() => Close(false);
}
