/*
 * Hosts the settings dialog as a set of per-tab view models and tracks which tab is selected.
 * Changing SelectedTab through Open, PrepareAsync or the SelectTab command raises change
 * notifications for the seven Is*Tab flags and then tells the chosen tab's view model that it was
 * activated. Cancelling closes the dialog with false as its result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Dialog;

namespace SollaTro.App.ViewModels.Main.Settings;

public sealed partial class SettingsContainerViewModel : DialogViewModelBase<bool>
{
    /// <summary>
    /// This is the only mutable state here; the Is*Tab flags are computed from it, and its
    /// generated setter drives tab activation through OnSelectedTabChanged.
    /// </summary>
    [ObservableProperty] private SettingsTab _selectedTab;

    // One view model per tab.
    public AccountSettingsViewModel       Account       { get; }
    public GeneralSettingsViewModel       General       { get; }
    public NotificationsSettingsViewModel Notifications { get; }
    public InvoiceBillingSettingsViewModel InvoiceBilling { get; }
    public SecuritySettingsViewModel      Security      { get; }
    public UpdateSettingsViewModel        Update        { get; }
    public AboutSettingsViewModel         About         { get; }

    /// <summary>
    /// These flags have no backing field, so bindings refresh them only because
    /// OnSelectedTabChanged raises PropertyChanged for each one.
    /// </summary>
    public bool IsAccountTab       => SelectedTab == SettingsTab.Account;
    public bool IsGeneralTab       => SelectedTab == SettingsTab.General;
    public bool IsNotificationsTab => SelectedTab == SettingsTab.Notifications;
    public bool IsInvoiceBillingTab  => SelectedTab == SettingsTab.InvoiceBilling;
    public bool IsSecurityTab      => SelectedTab == SettingsTab.Security;
    public bool IsUpdateTab        => SelectedTab == SettingsTab.Update;
    public bool IsAboutTab         => SelectedTab == SettingsTab.About;

    public SettingsContainerViewModel(
        AccountSettingsViewModel  account,
        GeneralSettingsViewModel  general,
        NotificationsSettingsViewModel notifications,
        InvoiceBillingSettingsViewModel invoiceBilling,
        SecuritySettingsViewModel security,
        UpdateSettingsViewModel   update,
        AboutSettingsViewModel    about)
    {
        Account       = account;
        General       = general;
        Notifications = notifications;
        InvoiceBilling = invoiceBilling;
        Security      = security;
        Update        = update;
        About         = about;
    }

    /// <summary>Switches to <paramref name="tab"/> and populates it.</summary>
    public void Open(SettingsTab tab)
    {
        // The generated setter raises no change when the value is the same, so reopening the
        // current tab would skip activation; calling ActivateTab here makes every Open reload the
        // tab.
        if (SelectedTab == tab)
        {
            ActivateTab(tab);
            return;
        }

        SelectedTab = tab; // setter fires OnSelectedTabChanged → ActivateTab
    }

    /// <summary>Opens <paramref name="tab"/>; for the account tab, waits until its data is displayed.</summary>
    public async Task PrepareAsync(SettingsTab tab)
    {
        Open(tab);
        // Only the account tab is awaited; for any other tab this returns as soon as Open has
        // activated it.
        if (tab == SettingsTab.Account)
            await Account.EnsureDisplayedAsync();
    }

    [RelayCommand]
    private void SelectTab(string tab)
    {
        // The command parameter must be an exact SettingsTab member name, such as "Security"; any
        // other string makes Enum.Parse throw.
        SelectedTab = Enum.Parse<SettingsTab>(tab);
    }

    [RelayCommand]
    private void Cancel()
    {
        Close(false);
    }

    private void ActivateTab(SettingsTab tab)
    {
        // About has no case, so selecting it activates nothing and its view model is only
        // displayed.
        switch (tab)
        {
            case SettingsTab.Account:       Account.OnTabActivated();       break;
            case SettingsTab.General:       General.OnTabActivated();       break;
            case SettingsTab.Notifications: Notifications.OnTabActivated(); break;
            case SettingsTab.InvoiceBilling: InvoiceBilling.OnTabActivated(); break;
            case SettingsTab.Security:      Security.OnTabActivated();      break;
            case SettingsTab.Update:        Update.OnTabActivated();        break;
        }
    }

    partial void OnSelectedTabChanged(SettingsTab value)
    {
        OnPropertyChanged(nameof(IsAccountTab));
        OnPropertyChanged(nameof(IsGeneralTab));
        OnPropertyChanged(nameof(IsNotificationsTab));
        OnPropertyChanged(nameof(IsInvoiceBillingTab));
        OnPropertyChanged(nameof(IsSecurityTab));
        OnPropertyChanged(nameof(IsUpdateTab));
        OnPropertyChanged(nameof(IsAboutTab));

        // This runs after the flag notifications, so bindings already show the new tab when its
        // view model is activated.
        ActivateTab(value);
    }
}
