/*
 * Loads the account's invoice details into one settings entity when the tab activates, lets the
 * bound fields edit that entity in place, and sends all of its fields back on Save. IsBusiness
 * turns the customer type into a switch between the personal and the business fields. Both calls
 * run the user manager through Task.Run, hold IsBusy for their length, and read the reply with
 * ExtractApiJson and TryDeserialize.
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
using SollaTro.Core.Enums.User;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Settings;

/// <summary>
/// The Invoices and billing tab: the details printed on the account's invoices, as a person or as a
/// business, read from the server when the tab opens and written back by Save.
/// </summary>
public sealed partial class InvoiceBillingSettingsViewModel : ViewModelBase, ITabLifecycle
{
    private readonly IUserManager _userManager;
    private readonly ISessionService _session;

    /// <summary>The text boxes write straight into it; a load replaces it.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsBusiness))]
    private InvoiceBillingSettingsEntity _settings = new();

    public InvoiceBillingSettingsViewModel(IUserManager userManager, ISessionService session)
    {
        _userManager = userManager;
        _session = session;
    }

    /// <summary>Any type but BUSINESS, including the unset default, shows the personal fields.</summary>
    public bool IsBusiness
    {
        get => Settings.CustomerType == CustomerType.BUSINESS;
        set
        {
            // Turning the switch off sets PERSONAL, whatever type was held before.
            Settings.CustomerType = value ? CustomerType.BUSINESS : CustomerType.PERSONAL;
            // Raised by hand, because the assignment changes the entity and not an observable
            // property of this class.
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Every activation reloads from the server, so edits that were not saved are replaced.
    /// </summary>
    public void OnTabActivated() => _ = LoadAsync();

    public async Task LoadAsync()
    {
        try
        {
            IsBusy = true;
            var request = new InvoiceBillingSettingsViewRequest { AccessToken = _session.AccessToken ?? string.Empty };
            var result = await Task.Run(() => _userManager.InvoiceBillingSettingsView(request));
            // A reply that cannot be read leaves the current entity in place, unsaved edits
            // included.
            if (TryDeserialize<InvoiceBillingSettingsViewResponse>(ExtractApiJson(result))?.Data is { } data)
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
            // The personal and the business fields are both sent, whichever customer type is
            // chosen.
            var request = new InvoiceBillingSettingsModifyRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                CustomerType = Settings.CustomerType,
                PersonalName = Settings.PersonalName,
                PersonalAddress = Settings.PersonalAddress,
                PersonalPhone = Settings.PersonalPhone,
                PersonalTaxCode = Settings.PersonalTaxCode,
                BusinessName = Settings.BusinessName,
                BusinessAddress = Settings.BusinessAddress,
                BusinessPhone = Settings.BusinessPhone,
                BusinessTaxCode = Settings.BusinessTaxCode,
            };
            var result = await Task.Run(() => _userManager.InvoiceBillingSettingsModify(request));
            // Counts as saved only when the reply is read and its status is Success; an unreadable
            // reply reports a failure.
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
