using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Promotion;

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
            IsLoading = true;
            await LoadAsync();
        }
        finally
        {
            IsLoading = false;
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

        // Vouchers, surveys, showcases and social posts go through their own dialog
        if (await GetThroughDialogAsync(voucher)) return;

        // Define fetch success flag property
        bool sucess;

        // Try buy voucher
        try
        {
            // Show dialog processing
            IsLoading = true;

            // Start buying voucher
            sucess = (await Task.Run(() => _promotions.RedeemBuyVoucher(voucher, CancellationToken.None))).Result == ExecutionResult.Status.Success;
        }
        finally
        {
            // Close dialog processing after complete
            IsLoading = false;
        }

        // Prepare to open dialog fetch success
        if (sucess)
        {
            // Get fetch success message
            string message = voucher.Type switch
            {
                CouponVoucherType.Coupon => Text("Promotion.AddCouponSuccessfulMessage"),
                _ => Text("Promotion.BuyVoucherSuccessfulMessage")
            };

            // Show fetch success dialog
            Notify(message, NotificationLevel.Success);

            // Refresh promotion page after success
            RefreshCommand.Execute(null);
        }
        else
        {
            // Get fetch fail message
            string message = voucher.Type switch
            {
                CouponVoucherType.Coupon => Text("Promotion.AddCouponFailedMessage"),
                _ => Text("Promotion.BuyVoucherFailedMessage")
            };

            // Show fetch fail dialog
            Notify(message, NotificationLevel.Error);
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

        // Use it where the completed dialog leads (ShowDashboard)
        _services.GetRequiredService<IMainNavigator>().ShowTab("dashboard");
    }

    #endregion
}
