using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Promotion.Dialogs;
using SollaTro.Core.Dto.Promotion;
using SollaTro.Core.Dto.Rental;
using SollaTro.Core.Enums.TopUp;
using SollaTro.Core.Interfaces.Services.Authentication;
using SollaTro.Core.Interfaces.Services.Rental.Promotion;

namespace SollaTro.App.ViewModels.Main.Promotion;

public partial class CouponVoucher2026ViewModel : ViewModelBase
{
    #region Commands

    /// <summary>
    /// Command to refresh data
    /// </summary>
    [RelayCommand]
    private async void Refresh()
    {
        // The finally closes the processing dialog even if showing it or the wait throws.
        // GetNowAsync runs this command after a successful claim without awaiting it, so the
        // processing dialog comes up again right after the success dialog is dismissed.
        try
        {
            await _dialogService.ShowProcessingAsync();
            // The processing dialog stays on screen for two seconds before it is closed.
            await Task.Delay(2000);
        }
        finally
        {
            // Every ShowProcessingAsync call in this flow is paired with exactly one CloseDialog
            // call.
            _dialogService.CloseDialog();
        }
    }

    /// <summary>
    /// Command to fetch voucher now
    /// </summary>
    [RelayCommand]
    private async Task GetNowAsync(CouponVoucherItemDto? voucher)
    {
        // Check if voucher object is valid
        if (object.ReferenceEquals(voucher, null)) return;

        // Define fetch success flag property
        bool sucess;

        // Try buy voucher
        try
        {
            // Show dialog processing
            await _dialogService.ShowProcessingAsync();

            // Start buying voucher
            sucess = await _promotionService.BuyVoucherAsync(_userDto.Username, voucher.Id);
        }
        finally
        {
            // Close dialog processing after complete
            _dialogService.CloseDialog();
        }

        // Prepare to open dialog fetch success
        if (sucess)
        {
            // Get fetch success message
            string message = voucher.Type switch
            {
                CouponVoucherType.Coupon => _localization["Promotion.AddCouponSuccessfulMessage"],
                _ => _localization["Promotion.BuyVoucherSuccessfulMessage"]
            };

            // Show fetch success dialog
            await _dialogService.ShowAsync(null, message);

            // Refresh promotion page after success
            RefreshCommand.Execute(null);
        }
        else
        {
            // Get fetch fail message
            string message = voucher.Type switch
            {
                CouponVoucherType.Coupon => _localization["Promotion.AddCouponFailedMessage"],
                _ => _localization["Promotion.BuyVoucherFailedMessage"]
            };

            // Show fetch fail dialog
            await _dialogService.ShowFailAsync(null, message);
        }
    }

    /// <summary>
    /// Command to use voucher now
    /// </summary>
    [RelayCommand]
    private async Task UseNowAsync(CouponVoucherItemDto? voucher)
    {
        // Check if voucher object is valid
        if (object.ReferenceEquals(voucher, null)) return;
    }

    #endregion
}
