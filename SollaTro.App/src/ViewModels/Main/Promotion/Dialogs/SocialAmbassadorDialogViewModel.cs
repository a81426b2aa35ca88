/*
 * Shows a dialog where the user submits a social media link to claim a coupon voucher bonus, and
 * closes it with true only when the promotion manager confirms the submission. Initialize must be
 * called with the voucher before Submit runs, because Submit reads the voucher's Id without a null
 * check. The username field is filled from the session when the view model is built, and the user
 * may edit it. A failed submission leaves the dialog open and shows a warning.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Promotion;
using SollaTro.Core.Entity.Requests.Promotion;

namespace SollaTro.App.ViewModels.Main.Promotion.Dialogs;

public sealed partial class SocialAmbassadorDialogViewModel : DialogViewModelBase<bool>
{
    private readonly IPromotionManager _promotionManager;
    /// <summary>
    /// Set by Initialize and read by Submit; it stays null until Initialize runs.
    /// </summary>
    private CouponVoucherItemDto? _voucherInfo;

    public SocialAmbassadorForm Form { get; } = new SocialAmbassadorForm();

    [ObservableProperty]
    private string _surveyTitle = string.Empty;

    [ObservableProperty]
    private string _surveyDescription = string.Empty;

    public SocialAmbassadorDialogViewModel(
        IPromotionManager promotionManager,
        ISessionService session)
    {
        _promotionManager = promotionManager;
        Form.Username = session.Username ?? string.Empty;
    }

    public void Initialize(CouponVoucherItemDto voucherInfo)
    {
        _voucherInfo = voucherInfo;
        // The unit is "%" or "iR" depending on BonusAsPercent. The "0.##" format keeps at most two
        // decimals and drops trailing zeros, so 12.50 with the flag off shows "12.5iR" and 10 with
        // the flag on shows "10%".
        var unit = voucherInfo.BonusAsPercent ? "%" : "iR";
        var bonusDisplay = $"{voucherInfo.BonusAmount:0.##}{unit}";
        SurveyTitle = string.Format(LocalizationService.Instance["Promotion.SocialAmbassador.TitleFormat"], bonusDisplay);
        SurveyDescription = string.Format(LocalizationService.Instance["Promotion.SocialAmbassador.DescriptionFormat"], bonusDisplay);
    }

    [RelayCommand]
    private async Task Submit()
    {
        // Failing validation returns before IsBusy is set, so nothing is sent.
        if (!ValidateForm(Form))
        {
            return;
        }

        try
        {
            IsBusy = true;

            var request = new SocialAmbassadorRequest
            {
                CouponVoucherId = _voucherInfo!.Id,
                Username = Form.Username,
                SocialMediaLink = Form.SocialMediaLink
            };

            // Task.Run keeps the manager call off the calling thread, and the call cannot be
            // cancelled.
            var result = await Task.Run(() => _promotionManager.SubmitCouponShowcase(request, CancellationToken.None));

            // Success needs both Completed status and Data equal to boolean true; any other Data
            // value counts as failure.
            if (result.Result == ExecutionResult.Status.Completed && result.Data is true)
            {
                Close(true);
            }
            else
            {
                // When the result carries no message, a generic "please check and try again" text
                // is appended instead.
                Notify(LocalizationService.Instance["Promotion.Common.SomethingWentWrongPrefix"] + (result.Message ?? LocalizationService.Instance["Promotion.Common.PleaseCheckAndTryAgain"]), NotificationLevel.Warning);
            }
        }
        finally
        {
            // Runs even if the manager call throws, so the busy state is always cleared.
            IsBusy = false;
        }
    }

    [RelayCommand]
    private void Cancel() => Close(false);
}
