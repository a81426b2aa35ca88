using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Promotion;

namespace SollaTro.App.ViewModels.Main.Promotion.Dialogs;

/// <summary>The voucher the Buy voucher dialog shows and buys through the promotion manager (the commands are in BuyVoucherDialogViewModel.cs).</summary>
public partial class BuyVoucherDialogViewModel(IPromotionManager promotions, ILocalizationService localization)
{
    private readonly IPromotionManager _promotions = promotions;
    private readonly ILocalizationService _localization = localization;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Voucher), nameof(Options))]
    private CouponVoucherItemDto? _voucherInfo;

    [ObservableProperty]
    private string? _errorMessage;

    /// <summary>The voucher as the view names it.</summary>
    public CouponVoucherItemDto? Voucher => VoucherInfo;

    /// <summary>The ways to redeem it: this voucher's exchange.</summary>
    public IReadOnlyList<CouponVoucherItemDto> Options => VoucherInfo is { } voucher ? [voucher] : [];
}
