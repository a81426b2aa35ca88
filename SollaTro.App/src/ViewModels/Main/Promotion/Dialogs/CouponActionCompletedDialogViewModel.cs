using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.Core.Dto.Promotion;

namespace SollaTro.App.ViewModels.Main.Promotion.Dialogs;

/// <summary>
/// View model for the Coupon action completed dialog.
/// </summary>
public partial class CouponActionCompletedDialogViewModel(IMainNavigator navigator) : DialogViewModelBase<CouponActionCompletedDialogResult>
{
    /// <summary>The coupon the completed action earns.</summary>
    [ObservableProperty]
    private CouponVoucherItemDto? _coupon;

    /// <summary>True when the coupon was added at once (a survey); a showcase or social entry is checked by staff first.</summary>
    [ObservableProperty]
    private bool _isCouponAutoAdded;

    #region Commands

    /// <summary>
    /// Command to close dialog
    /// </summary>
    [RelayCommand]
    private void CloseDialog()
    {
        // Close dialog
        Close(new CouponActionCompletedDialogResult(false));
    }

    /// <summary>
    /// Command to go to dashboard
    /// </summary>
    [RelayCommand]
    private void ShowDashboard()
    {
        // Close dialog
        Close(new CouponActionCompletedDialogResult(true));

        // Go to rental page
        navigator.ShowTab("dashboard");
    }

    #endregion
}
