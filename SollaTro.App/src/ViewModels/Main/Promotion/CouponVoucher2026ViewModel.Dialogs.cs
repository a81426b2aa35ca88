using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.ViewModels.Main.Promotion.Dialogs;
using SollaTro.Core.Dto.Promotion;

namespace SollaTro.App.ViewModels.Main.Promotion;

/// <summary>
/// Which dialog a card's Get opens: a voucher is bought in the Buy voucher dialog; a coupon earned by
/// a survey (ReferenceType SurveyReward), a social post (Others with ReferenceId "social") or a
/// showcase (other Others) is earned in its form, which ends in the completed dialog.
/// </summary>
public partial class CouponVoucher2026ViewModel
{
    /// <summary>The ReferenceId of an Others coupon earned by a social post.</summary>
    public const string SocialReferenceId = "social";

    /// <summary>False for a plain coupon, which GetNowAsync claims at once.</summary>
    private async Task<bool> GetThroughDialogAsync(CouponVoucherItemDto voucher)
    {
        var dialogs = _services.GetRequiredService<IDialogService>();
        if (voucher.IsVoucher)
        {
            var buy = _services.GetRequiredService<BuyVoucherDialogViewModel>();
            buy.VoucherInfo = voucher;
            if (!await dialogs.ShowAsync(buy)) return true;
            var bought = _services.GetRequiredService<BuyVoucherSuccessfulDialogViewModel>();
            bought.Voucher = voucher;
            await LoadAsync();
            await dialogs.ShowAsync(bought);
            return true;
        }

        bool earned;
        switch (voucher.ReferenceType)
        {
            case ReferenceTypeEnum.SurveyReward:
                var survey = _services.GetRequiredService<SurveyRewardDialogViewModel>();
                var shown = dialogs.ShowAsync(survey);
                await survey.InitializeAsync(voucher);
                earned = await shown;
                break;
            case ReferenceTypeEnum.Others when string.Equals(voucher.ReferenceId, SocialReferenceId, StringComparison.OrdinalIgnoreCase):
                var social = _services.GetRequiredService<SocialAmbassadorDialogViewModel>();
                social.Initialize(voucher);
                earned = await dialogs.ShowAsync(social);
                break;
            case ReferenceTypeEnum.Others:
                var showcase = _services.GetRequiredService<ShowcaseContributionDialogViewModel>();
                showcase.Initialize(voucher);
                earned = await dialogs.ShowAsync(showcase);
                break;
            default:
                return false;
        }

        if (!earned) return true;
        await LoadAsync();
        var completed = _services.GetRequiredService<CouponActionCompletedDialogViewModel>();
        completed.Coupon = voucher;
        completed.IsCouponAutoAdded = voucher.ReferenceType == ReferenceTypeEnum.SurveyReward;
        await dialogs.ShowAsync(completed);
        return true;
    }
}
