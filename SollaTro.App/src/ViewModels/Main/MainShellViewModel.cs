using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.AppUpdate;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Navigation;
using SollaTro.App.Services.Session;
using SollaTro.App.Services.Sync;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.Core.Realtime;

namespace SollaTro.App.ViewModels.Main;

/// <summary>
/// The signed-in screen: side menu, header, the section shown for the active menu key, and the
/// session around it (token refresh and realtime start here; a sign-out request ends them and
/// returns to the starter).
/// </summary>
public sealed partial class MainShellViewModel : ViewModelBase, IMainNavigator, IRecipient<SignOutRequestedMessage>
{
    public const string DefaultMenuKey = "dashboard";

    /// <summary>
    /// View model of each menu key, by type name under SollaTro.App.ViewModels.Main (the view is
    /// found by ViewLocator). A section whose view model is not in the program, or not registered,
    /// shows nothing until it joins.
    /// </summary>
    private static readonly Dictionary<string, string> SectionViewModels = new()
    {
        ["dashboard"] = "Dashboard.MenuDashboardViewModel",
        ["machines"] = "Machine.MachineViewModel",
        ["transferData"] = "TransferData.TransferDataViewModel",
        ["billing"] = "Billing.MenuBillingListViewModel",
        ["recharge"] = "Recharge.MenuRechargeViewModel",
        ["promotion"] = "Promotion.MenuPromotionViewModel",
        ["staking"] = "StakingPoint.StakingPointViewModel",
        ["creditback"] = "Creditback.CreditbackListViewModel",
        ["extraService"] = "ExtraService.MenuExtraServiceViewModel",
        ["support"] = "Support.MenuSupportViewModel",
        ["api"] = "Api.MenuApiViewModel",
        ["documentation"] = "Documentation.MenuDocumentationViewModel",
    };

    /// <summary>View models holding per-user state that they drop on sign-out (their ClearForSignOut).</summary>
    private static readonly string[] SignOutClearViewModels =
    [
        "Api.MenuApiViewModel",
        "Machine.RemoteDesktopSessionViewModel",
        "Settings.SecuritySettingsViewModel",
        "Settings.AccountSettingsViewModel",
        "Dashboard.BannerViewModel",
        "Dashboard.HistoryViewModel",
        "Dashboard.CreditbackHighlightViewModel",
        "TransferData.TransferWithImage.MachinePickerViewModel",
        "TransferData.Dialogs.SyncManagementDialogViewModel",
        "TransferData.TasksViewModel",
        "TransferData.TransferDataViewModel",
        "Machine.MachineViewModel",
    ];

    private readonly IServiceProvider _services;
    private readonly ISessionService _session;
    private bool _signingOut;

    [ObservableProperty]
    private string _activeMenuKey = DefaultMenuKey;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCurrentViewVisible))]
    private object? _currentView;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsOverlayVisible), nameof(IsCurrentViewVisible))]
    private object? _overlayView;

    /// <summary>The support chat widget; its view model joins with the support section.</summary>
    [ObservableProperty]
    private object? _chatWidget;

    public MainShellViewModel(IServiceProvider services, ISessionService session, MainHeaderViewModel header)
    {
        _services = services;
        _session = session;
        Header = header;
        MenuGroups =
        [
            new("Menu.Group.Overview",
            [
                new("dashboard", "Menu.Item.Dashboard", "IconHome"),
                new("machines", "Menu.Item.Machines", "IconMachine"),
                new("transferData", "Menu.Item.TransferData", "IconCloud"),
            ]),
            new("Menu.Group.Payment",
            [
                new("billing", "Menu.Item.Billing", "IconBilling"),
                new("recharge", "Menu.Item.Recharge", "IconRecharge"),
                new("promotion", "Menu.Item.Promotion", "IconMenuPromotion"),
                new("staking", "Menu.Item.Staking", "IconCoin"),
                new("creditback", "Menu.Item.Creditback", "IconDollar"),
            ]),
            new("Menu.Group.Services",
            [
                new("extraService", "Menu.Item.ExtraService", "IconPlus"),
                new("support", "Menu.Item.Support", "IconSupport"),
                new("api", "Menu.Item.Api", "IconGlobal"),
                new("documentation", "Menu.Item.Documentation", "IconFile"),
            ]),
        ];
        ChatWidget = Resolve("Support.ChatWidgetViewModel");
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    public MainHeaderViewModel Header { get; }

    public object HeaderContent => Header;

    public IReadOnlyList<MainMenuGroup> MenuGroups { get; }

    public bool IsOverlayVisible => OverlayView is not null;

    public bool IsCurrentViewVisible => CurrentView is not null && !IsOverlayVisible;

    public string AppVersion => "v" + AppUpdateService.CurrentVersion.ToString(3);

    public void ShowTab(string key) => SelectMenu(key);

    /// <summary>
    /// Shows the section of <paramref name="key"/>: the previous one gets OnTabDeactivated, the new
    /// one OnTabActivated. An overlay is closed.
    /// </summary>
    [RelayCommand]
    private void SelectMenu(string key)
    {
        var next = SectionViewModels.TryGetValue(key, out var name) ? Resolve(name) : null;
        if (!ReferenceEquals(next, CurrentView))
            (CurrentView as ITabLifecycle)?.OnTabDeactivated();
        ActiveMenuKey = key;
        OverlayView = null;
        CurrentView = next;
        (next as ITabLifecycle)?.OnTabActivated();
    }

    /// <summary>Called on each entry to the main screen: back to the dashboard, session services started.</summary>
    public void ResetForNewSession()
    {
        _signingOut = false;
        (CurrentView as ITabLifecycle)?.OnTabDeactivated();
        CurrentView = null;
        SelectMenu(DefaultMenuKey);
        if (!_session.IsLoggedIn)
            return;
        _services.GetRequiredService<SessionTokenRefreshService>().Start();
        _ = _services.GetRequiredService<IRealtimeService>().ConnectAsync(_session.UserId, _session.AccessToken);
        _ = PromotionPopupViewModel.ShowIfActiveAsync(_services);
    }

    [RelayCommand]
    private void OpenFacebook() => OpenUrl("https://www.facebook.com/example");

    [RelayCommand]
    private void OpenTwitter() => OpenUrl("https://twitter.com/example");

    [RelayCommand]
    private void OpenYoutube() => OpenUrl("https://www.youtube.com/@ExampleChannel");

    public async void Receive(SignOutRequestedMessage message) => await SignOutAsync(message.SkipConfirm);

    /// <summary>
    /// Asks first unless <paramref name="skipConfirm"/>; then stops the token refresh and the
    /// realtime connection, clears the session and the per-user view models, and shows the starter.
    /// </summary>
    public async Task SignOutAsync(bool skipConfirm)
    {
        if (_signingOut || !_session.IsLoggedIn)
            return;
        if (!skipConfirm)
        {
            var confirm = _services.GetRequiredService<ConfirmDialogViewModel>();
            confirm.Initialize(LocalizationService.Instance["Shell.SignOut.ConfirmTitle"], LocalizationService.Instance["Shell.SignOut.ConfirmMessage"]);
            if (!await _services.GetRequiredService<IDialogService>().ShowAsync(confirm))
                return;
        }
        _signingOut = true;
        _services.GetRequiredService<IDialogService>().CloseCurrent();
        _services.GetRequiredService<SessionTokenRefreshService>().Stop();
        await _services.GetRequiredService<IRealtimeService>().DisconnectAsync();
        _session.ClearSession();
        _services.GetRequiredService<ISyncEngineProvider>().Reset();
        ClearForSignOut();
        (CurrentView as ITabLifecycle)?.OnTabDeactivated();
        CurrentView = null;
        OverlayView = null;
        Header.ResetForNewSession();
        _services.GetRequiredService<INavigationService>().NavigateToStarter();
    }

    /// <summary>The registered view model of <paramref name="name"/>, or null when it is not in the program.</summary>
    private object? Resolve(string name) =>
        typeof(MainShellViewModel).Assembly.GetType("SollaTro.App.ViewModels.Main." + name) is { } type
            ? _services.GetService(type)
            : null;

    private void ClearForSignOut()
    {
        foreach (var name in SignOutClearViewModels)
            if (Resolve(name) is { } viewModel)
                viewModel.GetType().GetMethod("ClearForSignOut")?.Invoke(viewModel, null);
    }
}
