/*
 * Loads the account's notification options into one settings entity when the tab activates, lets
 * the check boxes edit it in place, and sends every option back on Save. Both calls run the user
 * manager through Task.Run, hold IsBusy for their length, and read the reply with ExtractApiJson
 * and TryDeserialize.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Entity.Settings;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Settings;

/// <summary>
/// The Notifications tab: the account's bell notification options, read from the server when the
/// tab opens and written back by Save.
/// </summary>
public sealed partial class NotificationsSettingsViewModel : ViewModelBase, ITabLifecycle
{
    private readonly IUserManager _userManager;
    private readonly ISessionService _session;

    /// <summary>The check boxes write straight into it; a load replaces it.</summary>
    [ObservableProperty] private BellNotificationSettingsEntity _settings = new();

    public NotificationsSettingsViewModel(IUserManager userManager, ISessionService session)
    {
        _userManager = userManager;
        _session = session;
    }

    /// <summary>
    /// Every activation reloads from the server, replacing edits that were not saved.
    /// </summary>
    public void OnTabActivated() => _ = LoadAsync();

    public async Task LoadAsync()
    {
        try
        {
            IsBusy = true;
            var request = new NotificationSettingsViewRequest { AccessToken = _session.AccessToken ?? string.Empty };
            var result = await Task.Run(() => _userManager.NotificationSettingsView(request));
            // A reply that cannot be read keeps the current options, unsaved edits included.
            if (TryDeserialize<NotificationSettingsViewResponse>(ExtractApiJson(result))?.Data is { } data)
                Settings = data;
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task Save()
    {
        try
        {
            IsBusy = true;
            // Each flag is copied from the entity as it stands, so the check boxes' current state
            // is what gets sent.
            var request = new NotificationSettingsModifyRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                Email = Settings.Email,
                Push = Settings.Push,
                BootSuccess = Settings.BootSuccess,
                Recharge = Settings.Recharge,
                BalanceChange = Settings.BalanceChange,
                Promotion = Settings.Promotion,
                Advertisement = Settings.Advertisement,
            };
            var result = await Task.Run(() => _userManager.NotificationSettingsModify(request));
            // Saved only when the reply is read and reports Success; anything else, an unreadable
            // reply included, shows the failure text.
            var saved = TryDeserialize<BaseResponse>(ExtractApiJson(result))?.Result == ExecutionResult.Status.Success;
            Notify(LocalizationService.Instance[saved ? "Settings.Saved" : "Settings.SaveFailed"],
                saved ? NotificationLevel.Success : NotificationLevel.Error);
        }
        finally
        {
            // Reset even when the call throws, so the tab is not left busy.
            IsBusy = false;
        }
    }
}
