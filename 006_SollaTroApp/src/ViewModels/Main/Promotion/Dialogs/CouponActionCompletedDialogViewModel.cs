using System.Net.Http;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Topup;
using SollaTro.App.Views.Main.Promotion.Dialogs;
using SollaTro.Core.Dto.Promotion;
using SollaTro.Core.Enums.Navigation;
using SollaTro.Core.Interfaces.Services.Rental.Promotion;
using SollaTro.Core.Providers.Rental.Promotion;

namespace SollaTro.App.ViewModels.Main.Promotion.Dialogs;

/// <summary>
/// View model for the Coupon action completed dialog.
/// </summary>
public partial class CouponActionCompletedDialogViewModel : ViewModelBase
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
    /// Command to go to dashboard
    /// </summary>
    [RelayCommand]
    private void ShowDashboard()
    {
        // Close dialog
        _close();

        // Go to rental page
        _mainNavigationService.TrySwitchPage(MainPage.Rental);
    }

    #endregion
}
