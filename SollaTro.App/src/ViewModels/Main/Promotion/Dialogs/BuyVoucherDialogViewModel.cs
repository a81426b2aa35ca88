using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Promotion;

namespace SollaTro.App.ViewModels.Main.Promotion.Dialogs;

/// <summary>
/// View model for the Buy voucher dialog.
/// </summary>
public partial class BuyVoucherDialogViewModel : DialogViewModelBase<bool>
{
    #region Commands

    /// <summary>
    /// Command to close dialog
    /// </summary>
    [RelayCommand]
    private void Cancel()
    {
        // Close dialog
        Close(false);
    }

    /// <summary>
    /// Command to buy voucher now
    /// </summary>
    [RelayCommand]
    private async Task RedeemNowAsync()
    {
        // Clear error
        this.ErrorMessage = null;

        // Check if voucher is null
        if (object.ReferenceEquals(this.VoucherInfo, null)) return;

        // Defind to check buy voucher sucess
        var success = false;

        // If BuyVoucherAsync throws, the processing dialog is still closed, but the exception
        // leaves the command and ErrorMessage stays cleared.
        try
        {
            this.IsBusy = true;
            success = (await Task.Run(() => _promotions.RedeemBuyVoucher(this.VoucherInfo, System.Threading.CancellationToken.None))).Result == ExecutionResult.Status.Success;
        }
        finally
        {
            // The processing dialog is closed before the result is handled, so it never covers the
            // closing dialog or the error text.
            this.IsBusy = false;
        }

        // Prepare to close dialog successfully
        if (success)
        {
            // The result is passed as a one-element array holding the ButtonType cast to int,
            // where Purchase is 0 and Cancel is 1.
            Close(true);
        }
        else
        {
            // On failure the dialog stays open and shows the message, and the next attempt clears
            // it first.
            this.ErrorMessage = _localization["Promotion.Dialogs.BuyVoucher.BuyFailedMessage"];
        }
    }

    #endregion
}

/// <summary>
/// Button type
/// </summary>
public enum ButtonType
{
    /// <summary>
    /// Purchase button
    /// </summary>
    Purchase,

    /// <summary>
    /// Cancel button
    /// </summary>
    Cancel
}
