using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Promotion;

namespace SollaTro.App.ViewModels.Main.Promotion;

/// <summary>The coupon and voucher lists the view shows, loaded through the promotion manager (the commands are in CouponVoucher2026ViewModel.cs).</summary>
public partial class CouponVoucher2026ViewModel
{
    private readonly IPromotionManager _promotions;

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _isAvailableEmpty = true;
    [ObservableProperty] private bool _isMyEmpty = true;

    private readonly IServiceProvider _services;

    public CouponVoucher2026ViewModel(IPromotionManager promotions, IServiceProvider services)
    {
        _promotions = promotions;
        _services = services;
    }

    /// <summary>The coupons and vouchers the user can get (a voucher costs points).</summary>
    public ObservableCollection<CouponVoucherItemDto> AvailableItems { get; } = [];

    /// <summary>The coupons and vouchers the user holds.</summary>
    public ObservableCollection<CouponVoucherItemDto> MyItems { get; } = [];

    private static string Text(string key) => LocalizationService.Instance?[key] ?? key;

    public async Task LoadAsync()
    {
        Fill(AvailableItems, await Task.Run(_promotions.GetAvailableCouponVoucher));
        Fill(MyItems, await Task.Run(_promotions.GetMyCouponVoucher));
        IsAvailableEmpty = AvailableItems.Count == 0;
        IsMyEmpty = MyItems.Count == 0;
    }

    private static void Fill(ObservableCollection<CouponVoucherItemDto> items, ExecutionResult result)
    {
        if (result.Result != ExecutionResult.Status.Success || result.Data is not List<CouponVoucherItemDto> list)
            return;
        items.Clear();
        foreach (var item in list)
            items.Add(item);
    }
}
