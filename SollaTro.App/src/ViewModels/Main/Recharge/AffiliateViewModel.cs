using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.User;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Recharge;

/// <summary>
/// The affiliate tab: the user's referral link and copying it. The link is the affiliate id of the
/// user's profile (no web address for it is in the repo), the id a new user enters on registering.
/// </summary>
public sealed partial class AffiliateViewModel(IUserManager users, ISessionService session) : ViewModelBase
{
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(CopyAffiliateLinkCommand))]
    private string? _affiliateLink;

    public async Task LoadAsync()
    {
        var generation = session.Generation;
        var me = await Task.Run(() => users.HandleUserInformation(new UserInformationRequest { AccessToken = session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build() }));
        if (session.IsCurrent(generation) && TryDeserialize<UserInformationResponse>(ExtractApiJson(me))?.Data is { } entity)
            AffiliateLink = UserInformationDto.Map(entity).AffiliateId;
    }

    [RelayCommand(CanExecute = nameof(HasLink))]
    private async Task CopyAffiliateLinkAsync()
    {
        if (App.Services?.GetService(typeof(Services.Clipboard.IClipboardService)) is Services.Clipboard.IClipboardService clipboard)
            await clipboard.SetTextAsync(AffiliateLink!);
    }

    private bool HasLink() => !string.IsNullOrEmpty(AffiliateLink);
}
