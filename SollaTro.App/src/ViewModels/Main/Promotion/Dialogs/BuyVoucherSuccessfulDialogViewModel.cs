using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.Core.Dto.Promotion;

namespace SollaTro.App.ViewModels.Main.Promotion.Dialogs;

/// <summary>
/// View model for the Buy voucher successful dialog.
/// </summary>
public partial class BuyVoucherSuccessfulDialogViewModel(IMainNavigator navigator) : DialogViewModelBase<bool>
{
    /// <summary>The voucher bought.</summary>
    [ObservableProperty]
    private CouponVoucherItemDto? _voucher;

    #region Commands

    /// <summary>
    /// Command to close dialog
    /// </summary>
    [RelayCommand]
    private void CloseDialog()
    {
        // Close dialog
        Close(false);
    }

    /// <summary>
    /// Command to go to recharge
    /// </summary>
    [RelayCommand]
    private void GoToRecharge()
    {
        // Close dialog
        Close(true);

        // Go to topup page
        navigator.ShowTab("recharge");
    }

    #endregion
}
