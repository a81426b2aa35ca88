using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.ViewModels.Main.Recharge;

namespace SollaTro.App.ViewModels.Main.Notification;

/// <summary>Opening a transaction notification; part of NotificationsPopoverViewModel that builds with the recharge view models.</summary>
public partial class NotificationsPopoverViewModel
{
    partial void OnOpenInvoice(string transactionCode) =>
        _services.GetService<MenuRechargeViewModel>()?.OpenInvoice(transactionCode);
}
