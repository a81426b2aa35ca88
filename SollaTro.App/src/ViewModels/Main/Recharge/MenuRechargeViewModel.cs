/*
 * Coordinates the recharge menu's four child view models behind one selected tab. Changing
 * SelectedTab, whether through the string command, the integer index or OpenInvoice, runs
 * OnSelectedTabChanged. That handler raises change notices for every tab flag and the index, then
 * starts a load on the History, Coupon or Affiliate child. Tab activation and deactivation are
 * forwarded only to the payment gateway child.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.ViewModels.Main.Recharge;

public sealed partial class MenuRechargeViewModel : ViewModelBase, ITabLifecycle
{
    [ObservableProperty]
    private RechargeTab _selectedTab;

    public PaymentGatewayViewModel PaymentGateway { get; }
    public HistoryRechargeViewModel History { get; }
    public CouponViewModel Coupon { get; }
    public AffiliateViewModel Affiliate { get; }

    public bool IsPaymentGatewayTab => SelectedTab == RechargeTab.PaymentGateway;
    public bool IsHistoryTab => SelectedTab == RechargeTab.History;
    public bool IsCouponTab => SelectedTab == RechargeTab.Coupon;
    public bool IsAffiliateTab => SelectedTab == RechargeTab.Affiliate;

    public int SelectedTabIndex
    {
        // The index is the enum's underlying value, so a UI index of 2 maps to whichever
        // RechargeTab member has value 2.
        get => (int)SelectedTab;
        set => SelectedTab = (RechargeTab)value;
    }

    public MenuRechargeViewModel(
        PaymentGatewayViewModel paymentGateway,
        HistoryRechargeViewModel history,
        CouponViewModel coupon,
        AffiliateViewModel affiliate)
    {
        PaymentGateway = paymentGateway;
        History = history;
        Coupon = coupon;
        Affiliate = affiliate;
    }

    public void OnTabActivated()
    {
        PaymentGateway.OnTabActivated();
    }

    public void OnTabDeactivated()
    {
        PaymentGateway.OnTabDeactivated();
    }

    [RelayCommand]
    private void SelectTab(string tab) => SelectedTab = Enum.Parse<RechargeTab>(tab);

    public void OpenInvoice(string transactionCode)
    {
        // Switching the tab first starts the History load in OnSelectedTabChanged. The toolkit
        // setter skips that handler when History is already selected.
        SelectedTab = RechargeTab.History;
        History.OpenFromBellAsync(transactionCode);
    }

    partial void OnSelectedTabChanged(RechargeTab value)
    {
        OnPropertyChanged(nameof(IsPaymentGatewayTab));
        OnPropertyChanged(nameof(IsHistoryTab));
        OnPropertyChanged(nameof(IsCouponTab));
        OnPropertyChanged(nameof(IsAffiliateTab));
        OnPropertyChanged(nameof(SelectedTabIndex));

        // Selecting PaymentGateway starts no load here.
        switch (value)
        {
            case RechargeTab.History:
                History.LoadHistoryAsync();
                break;
            case RechargeTab.Coupon:
                Coupon.LoadHistoryAsync();
                break;
            case RechargeTab.Affiliate:
                Affiliate.LoadAsync();
                break;
        }
    }
}
