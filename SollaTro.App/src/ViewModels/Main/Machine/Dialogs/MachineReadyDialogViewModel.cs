using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Dto.Content.Machine;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// The popup raised when the realtime status of a listed machine turns to running; true when the
/// user chooses to connect now.
/// </summary>
public sealed partial class MachineReadyDialogViewModel(ILocalizationService loc) : DialogViewModelBase<bool>
{
    [ObservableProperty] private string _title = string.Empty;
    [ObservableProperty] private string _message = string.Empty;

    public void Initialize(MachineDto machine)
    {
        Title = loc["Machine.Ready.Title"];
        Message = string.Format(loc["Machine.Ready.MessageFormat"], machine.Name);
    }

    [RelayCommand]
    private void Connect() => Close(true);

    [RelayCommand]
    private void Close() => Close(false);
}
