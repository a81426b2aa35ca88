using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.ViewModels.Main.Recharge;

/// <summary>
/// The affiliate tab: the user's referral link and copying it. The server hands out no link or
/// affiliate id in any reply the client reads, so the link stays empty until one is set.
/// </summary>
public sealed partial class AffiliateViewModel : ViewModelBase
{
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(CopyAffiliateLinkCommand))]
    private string? _affiliateLink;

    public Task LoadAsync() => Task.CompletedTask;

    [RelayCommand(CanExecute = nameof(HasLink))]
    private async Task CopyAffiliateLinkAsync()
    {
        if (App.Services?.GetService(typeof(Services.Clipboard.IClipboardService)) is Services.Clipboard.IClipboardService clipboard)
            await clipboard.SetTextAsync(AffiliateLink!);
    }

    private bool HasLink() => !string.IsNullOrEmpty(AffiliateLink);
}
