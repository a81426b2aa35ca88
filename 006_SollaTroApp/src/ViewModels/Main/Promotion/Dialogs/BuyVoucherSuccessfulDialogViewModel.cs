using System.Net.Http;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Dto.Promotion;
using SollaTro.Core.Enums.Navigation;
using SollaTro.Core.Interfaces.Services.Rental.Promotion;

namespace SollaTro.App.ViewModels.Main.Promotion.Dialogs;

/// <summary>
/// View model for the Buy voucher successful dialog.
/// </summary>
public partial class BuyVoucherSuccessfulDialogViewModel : ViewModelBase
{
    #region Commands

    /// <summary>
    /// Command to close dialog
    /// </summary>
    [RelayCommand]
    private void CloseDialog()
    {
        // Close dialog
        _close();
    }

    /// <summary>
    /// Command to go to recharge
    /// </summary>
    [RelayCommand]
    private void GoToRecharge()
    {
        // Close dialog
        _close();

        // Go to topup page
        _mainNavigationService.TrySwitchPage(MainPage.TopUp);
    }

    #endregion
}
