/*
 * Backs a dialog whose single command hands true to Close.
 */
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.ViewModels.Main.TransferData.Dialogs;

public sealed partial class DriveInformationDialogViewModel : DialogViewModelBase<bool>
{
    [RelayCommand]
    private void CloseDialog()
    {
        Close(true);
    }
}
