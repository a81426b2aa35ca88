/*
 * Composes the desktop program's services and runs its start-up and shut-down. BuildServices fills
 * a service collection, builds the provider and stores it in the static Services property, which
 * code without constructor injection reads. OnFrameworkInitializationCompleted builds that
 * provider, applies the saved theme, hooks Core's localization lookup, shows a splash and posts
 * StartAsync to the UI dispatcher. StartAsync runs RestoreSession on the thread pool, then opens
 * the main window and navigates to the starter or the main shell depending on the returned action.
 * On exit, OnExit stops token refresh, disposes realtime and saves settings, all through the same
 * provider.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SollaTro.App.Services.AppUpdate;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.LoadingOverlay;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Navigation;
using SollaTro.App.Services.Realtime;
using SollaTro.App.Services.Session;
using SollaTro.App.Services.Settings;
using SollaTro.App.Services.Sync;
using SollaTro.App.Services.WindowChrome;
using SollaTro.App.ViewModels;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Starter;
using SollaTro.App.Views;
using SollaTro.Core.Auth;
using SollaTro.Core.Realtime;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using SollaTro.Sync;

namespace SollaTro.App;

public partial class App : Application
{
    /// <summary>The program's services, for code that has no constructor injection.</summary>
    public static IServiceProvider Services { get; private set; } = null!;

    /// <summary>
    /// Loads the markup of App.axaml into this instance; Avalonia calls it before
    /// OnFrameworkInitializationCompleted, so the tray icon declared there exists before its data
    /// context is set.
    /// </summary>
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// The program's composition: every service and view model the start and the screens resolve.
    /// Tests build the same provider.
    /// </summary>
    public static IServiceProvider BuildServices(IWindowChromeService? chrome = null)
    {
        // Each call makes a fresh collection and provider and replaces Services, so singletons
        // resolved from an earlier provider are separate objects from those of the new one.
        var services = new ServiceCollection();
        // Registers ILogger<T>; the NatsRealtimeService factory below asks for
        // ILogger<NatsRealtimeService> with GetRequiredService, which would throw without this.
        services.AddLogging();

        // Core managers (parameterless): every I*Manager of SollaTro.Core.Business with its class.
        var core = typeof(SollaTro.Core.Business.UserManager).Assembly;
        // Each interface in that namespace is paired with the first non-abstract class of the same
        // assembly that implements it; interfaces with no such class are skipped and get no
        // registration from this loop.
        foreach (var contract in core.GetTypes().Where(t => t.IsInterface && t.Namespace == "SollaTro.Core.Business.Interface"))
        {
            // When several classes implement one interface, only the first in GetTypes order is
            // registered; FirstOrDefault yields null when none matches, and the property pattern
            // then skips the interface.
            if (core.GetTypes().FirstOrDefault(t => t is { IsClass: true, IsAbstract: false } && contract.IsAssignableFrom(t)) is { } implementation)
                services.AddSingleton(contract, implementation);
        }
        services.AddSingleton<IPromotionService, PromotionService>();

        // App services
        services.AddSingleton<ISettingsService, SettingsService>();
        // The concrete type is registered once and the interface below resolves through it, so
        // both names give one shared instance; a separate AddSingleton<ILocalizationService,
        // LocalizationService> would create a second object.
        services.AddSingleton<LocalizationService>();
        services.AddSingleton<ILocalizationService>(sp => sp.GetRequiredService<LocalizationService>());
        services.AddSingleton<ISecretStore, OsSecretStore>();
        services.AddSingleton<ISessionService, SessionService>();
        // Same pattern as the localization pair: DialogService and IDialogService, and below
        // LoadingOverlayService and its interface, each resolve to a single instance.
        services.AddSingleton<DialogService>();
        services.AddSingleton<IDialogService>(sp => sp.GetRequiredService<DialogService>());
        services.AddSingleton<LoadingOverlayService>();
        services.AddSingleton<ILoadingOverlayService>(sp => sp.GetRequiredService<LoadingOverlayService>());
        services.AddSingleton<INavigationService, NavigationService>();
        // The generic type is inferred from the expression, so this registers under
        // IWindowChromeService, which StartAsync resolves; a caller such as a test can pass its
        // own instance, otherwise a WindowChromeService is created here rather than by the
        // container.
        services.AddSingleton(chrome ?? new WindowChromeService());
        services.AddSingleton<IAppUpdateService, AppUpdateService>();
        // The factory runs on first resolve: Linux gets the FreeDesktop notifier, macOS the Mac
        // one, and every other system the Null service.
        services.AddSingleton<SollaTro.App.Services.Notifications.IDesktopNotificationService>(_ =>
            OperatingSystem.IsLinux() ? new SollaTro.App.Services.Notifications.FreeDesktopNotificationService()
            : OperatingSystem.IsMacOS() ? new SollaTro.App.Services.Notifications.MacNotificationService()
            : new SollaTro.App.Services.Notifications.NullDesktopNotificationService());

        // Session: token refresh, realtime, and the sync queue the refresh flushes
        services.AddSingleton<SessionTokenRefreshService>();
        services.AddSingleton<IDesktopNatsConnection, NatsDesktopConnection>();
        services.AddSingleton<IDesktopNatsCredentialSource, ApiNatsCredentialSource>();
        // Built by hand so the event callback can be passed: each realtime event goes through
        // DesktopRealtimeMessengerBridge.Dispatch to WeakReferenceMessenger.Default, where view
        // models receive it as messages.
        services.AddSingleton<IRealtimeService>(sp => new NatsRealtimeService(
            sp.GetRequiredService<IDesktopNatsConnection>(), sp.GetRequiredService<IDesktopNatsCredentialSource>(),
            ev => DesktopRealtimeMessengerBridge.Dispatch(ev, WeakReferenceMessenger.Default),
            sp.GetRequiredService<ILogger<NatsRealtimeService>>()));
        services.AddSingleton<ISyncJobTokenSource, SessionSyncJobTokenSource>();
        // The poster is given delegates rather than values, so user id and username are read from
        // the session at each call and follow later logins and logouts.
        services.AddSingleton<ISyncInputJobPoster>(sp =>
        {
            var session = sp.GetRequiredService<ISessionService>();
            return new ApiSyncInputJobPoster(() => session.UserId, () => session.Username);
        });
        services.AddSingleton<PendingSyncJobStore>();
        services.AddSingleton<SyncInputJobCoordinator>();
        services.AddSingleton<ITransferTypeService, TransferTypeService>();
        services.AddSingleton<StorageCredentialCache>();
        services.AddSingleton<SftpDeviceKeyService>();
        services.AddSingleton<ISyncEngineProvider, SyncEngineProvider>();

        // Window, starter and dialogs
        services.AddSingleton<ShellViewModel>();
        // One StarterContainerViewModel instance is exposed under three types: itself,
        // StarterViewModel and IStarterNavigator, so navigation calls and the bound view act on
        // the same object.
        services.AddSingleton<StarterContainerViewModel>();
        services.AddSingleton<StarterViewModel>(sp => sp.GetRequiredService<StarterContainerViewModel>());
        services.AddSingleton<IStarterNavigator>(sp => sp.GetRequiredService<StarterContainerViewModel>());
        services.AddSingleton<LoginViewModel>();
        // Transient view models give each dialog or page a fresh instance per resolve, so no state
        // carries over from a previous opening.
        services.AddTransient<RegisterViewModel>();
        services.AddTransient<ForgotPasswordViewModel>();
        services.AddTransient<TwoFactorViewModel>();
        services.AddTransient<AlertDialogViewModel>();
        services.AddTransient<ConfirmDialogViewModel>();
        services.AddSingleton<MainShellViewModel>();
        // As with the starter, MainShellViewModel and IMainNavigator resolve to one instance.
        services.AddSingleton<IMainNavigator>(sp => sp.GetRequiredService<MainShellViewModel>());
        services.AddSingleton<MainHeaderViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Notification.NotificationsPopoverViewModel>();

        // Settings dialog and its tabs
        services.AddSingleton<SollaTro.App.Services.Clipboard.IClipboardService, SollaTro.App.Services.Clipboard.ClipboardService>();
        services.AddSingleton<SollaTro.App.Services.FilePicker.IFilePickerService, SollaTro.App.Services.FilePicker.FilePickerService>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Settings.AccountSettingsViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Settings.GeneralSettingsViewModel>();
        // IAutostartService is registered only on Linux; on other systems GetRequiredService for
        // it throws and GetService returns null.
        if (OperatingSystem.IsLinux())
            services.AddSingleton<SollaTro.App.Services.Autostart.IAutostartService, SollaTro.App.Services.Autostart.LinuxAutostartService>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Settings.NotificationsSettingsViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Settings.InvoiceBillingSettingsViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Settings.SecuritySettingsViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Settings.UpdateSettingsViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Settings.AboutSettingsViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Settings.SettingsContainerViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Settings.Dialogs.Enter2FactorCodeDialogViewModel>();

        // Dashboard
        services.AddSingleton<SollaTro.App.ViewModels.Main.Dashboard.WelcomeViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Dashboard.BannerViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Dashboard.HistoryViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Dashboard.StatisticInfoViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Dashboard.BalanceStatisticsChartViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Dashboard.PackageStatusViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Dashboard.EarnMorePointViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Dashboard.TalbeMexChannelDashboardViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Dashboard.MenuDashboardViewModel>();
        services.AddSingleton<ISelfUpdateService, SelfUpdateService>();
        services.AddTransient<UpdatePopupViewModel>();
        services.AddSingleton<TrayIconViewModel>();

        // Machines
        services.AddSingleton<SollaTro.App.ViewModels.Main.Machine.MachineViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Machine.RemoteDesktopSessionViewModel>();
        services.AddSingleton<SollaTro.App.Services.Dialog.SettingsDialogWarmup>();
        services.AddSingleton<SollaTro.App.Services.Terminal.ITerminalLauncher, SollaTro.App.Services.Terminal.TerminalLauncher>();
        services.AddSingleton<SollaTro.App.Services.FileSave.IFileSaveService, SollaTro.App.Services.FileSave.FileSaveService>();
        services.AddSingleton<SollaTro.App.Services.RemoteGatewayCatalog>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.SettingsMachineDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.SelectPackageDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.CreateMachineDetailsDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.ShutdownMachineDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.RestartMachineDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.ResetMachineDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.RemoveMachineDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.RenewMachineDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.FixedRentalCostCalculatorViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.DeactivateMachineDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.ConnectMachineDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.ConnectSshDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.SnapshotMachineDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.ConfirmSnapshotActionDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.SoftwareLicenseDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.MachineReadyDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.CloneMachineDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.ReportIssueDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Machine.Dialogs.MachineBillDialogViewModel>();

        // Transfer
        services.AddSingleton<SollaTro.Core.Business.Interface.ITransferWithImageManager, SollaTro.Core.Business.TransferWithImageManager>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.TransferData.TransferWithImage.MachinePickerViewModel>();
        services.AddSingleton<SollaTro.App.Services.Sync.IImageMountProvider, SollaTro.App.Services.Sync.ImageMountApiProvider>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.TransferData.TransferWithImage.MachineExplorerViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.TransferData.TransferWithImage.TransferWithImageTaskListViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.TransferData.TasksViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.TransferData.Dialogs.TaskDetailDialogViewModel>();
        services.AddSingleton<SollaTro.App.Services.Network.NetworkStatusService>();
        services.AddSingleton<SollaTro.App.Services.Network.ISftpConnectivityChecker, SollaTro.App.Services.Network.SftpConnectivityChecker>();
        services.AddTransient<SollaTro.App.ViewModels.Main.TransferData.Dialogs.NetworkWarningDialogViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.TransferData.TransferWithImage.TransferWithImageContainerViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.TransferData.TransferDataViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.TransferData.Dialogs.UploadDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.TransferData.Dialogs.NewFolderDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.TransferData.Dialogs.RenameItemDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.TransferData.Dialogs.PropertiesDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.TransferData.Dialogs.DriveInformationDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.TransferData.TransferWithImage.Dialogs.RenameImageItemDialogViewModel>();
        // TryAddSingleton adds only when no ISyncManager is registered yet, so if the interface
        // scan found an implementation, that one stays in effect and this line does nothing.
        Microsoft.Extensions.DependencyInjection.Extensions.ServiceCollectionDescriptorExtensions.TryAddSingleton<SollaTro.Core.Business.Interface.ISyncManager, SollaTro.Core.Business.SyncManager>(services);
        services.AddSingleton<SollaTro.App.ViewModels.SyncStatusViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.TransferData.Dialogs.SyncManagementDialogViewModel>();

        // Money
        Microsoft.Extensions.DependencyInjection.Extensions.ServiceCollectionDescriptorExtensions.TryAddSingleton<SollaTro.Core.Business.Interface.IBillingManager, SollaTro.Core.Business.BillingManager>(services);
        services.AddSingleton<SollaTro.App.Services.InvoiceExport.IInvoiceExportService, SollaTro.App.Services.InvoiceExport.InvoiceExportService>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Billing.MenuBillingListViewModel>();
        services.AddSingleton<SollaTro.Core.Business.Interface.IPaymentManager, SollaTro.Core.Business.PaymentManager>();
        services.AddSingleton<SollaTro.Core.Business.Interface.ITransactionManager, SollaTro.Core.Business.TransactionManager>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Recharge.PaymentGatewayViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Recharge.HistoryRechargeViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Recharge.CouponViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Recharge.AffiliateViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Recharge.MenuRechargeViewModel>();
        services.AddSingleton<SollaTro.Core.Business.Interface.IPromotionManager, SollaTro.Core.Business.PromotionManager>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Promotion.CouponVoucher2026ViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Promotion.MenuPromotionViewModel>();
        services.AddTransient<PromotionPopupViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Promotion.Dialogs.BuyVoucherDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Promotion.Dialogs.BuyVoucherSuccessfulDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Promotion.Dialogs.CouponActionCompletedDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Promotion.Dialogs.SurveyRewardDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Promotion.Dialogs.ShowcaseContributionDialogViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.Promotion.Dialogs.SocialAmbassadorDialogViewModel>();
        Microsoft.Extensions.DependencyInjection.Extensions.ServiceCollectionDescriptorExtensions.TryAddSingleton<SollaTro.Core.Business.Interface.ICreditbackManager, SollaTro.Core.Business.CreditbackManager>(services);
        services.AddSingleton<SollaTro.App.ViewModels.Main.Creditback.CreditbackListViewModel>();
        services.AddSingleton<SollaTro.Core.Business.Interface.IDeveloperManager, SollaTro.Core.Business.DeveloperManager>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Api.MenuApiViewModel>();
        Microsoft.Extensions.DependencyInjection.Extensions.ServiceCollectionDescriptorExtensions.TryAddSingleton<SollaTro.Core.Business.Interface.IExtraServiceManager, SollaTro.Core.Business.ExtraServiceManager>(services);
        services.AddSingleton<SollaTro.App.ViewModels.Main.ExtraService.ServiceHistoryViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.ExtraService.MenuExtraServiceViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.ExtraService.Dialogs.PopupAddExtraServiceViewModel>();
        services.AddTransient<SollaTro.App.ViewModels.Main.ExtraService.Dialogs.PopupIntroExtraServiceViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.StakingPoint.HistoryStakingPointViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.StakingPoint.StakingPointViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Support.ChatWidgetViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Support.ChatHistoryViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Support.MenuSupportViewModel>();
        services.AddSingleton<SollaTro.App.ViewModels.Main.Documentation.MenuDocumentationViewModel>();

        // No service is built here; each singleton and each factory above runs on its first
        // resolve.
        var provider = services.BuildServiceProvider();
        // Set before returning, so anything resolved afterwards that reads App.Services sees this
        // provider.
        Services = provider;
        return provider;
    }

    /// <summary>
    /// Restores the saved session, refreshes its token when due, and decides where the program
    /// opens: the starter, or the main shell (online or offline). A restored session that is not
    /// kept is cleared.
    /// </summary>
    public static SessionStartupAction RestoreSession(IServiceProvider services)
    {
        // Runs on a thread-pool thread when called from StartAsync, so the calls below must not
        // touch UI objects.
        var session = services.GetRequiredService<ISessionService>();
        // restored reports whether a saved session was loaded; it is needed again below to know
        // whether there is anything to clear.
        var restored = session.TryRestoreSession();
        // The refresh service checks the token, refreshing it when due, and returns whether the
        // session should be kept.
        var keep = services.GetRequiredService<SessionTokenRefreshService>().EnsureValidSession();
        // Connectivity can change the keep decision, which lets the start choose between the
        // online and the offline main shell.
        keep = SessionStartupPolicy.AdjustForNetwork(keep, NetworkConnectivity.IsAvailable());
        // The final action combines the user's RememberUser setting, whether a session was
        // restored, and the adjusted keep flag.
        var action = SessionStartupPolicy.Decide(services.GetRequiredService<ISettingsService>().Current.RememberUser, restored, keep);
        // A restored session that leads to the login screen is cleared, so the next start does not
        // restore it again; when nothing was restored there is nothing to clear.
        if (action == SessionStartupAction.Login && restored)
            session.ClearSession();
        return action;
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Only the classic desktop lifetime gets services; under any other lifetime BuildServices
        // is not called and Services keeps its null default.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Program.Chrome is passed on; if it is null, BuildServices creates a
            // WindowChromeService.
            var services = BuildServices(Program.Chrome);
            // The theme is applied before the splash or any window is created, so they open in the
            // saved light or dark mode.
            ShellViewModel.ApplyTheme(services.GetRequiredService<ISettingsService>().Current.IsLightMode);
            // Before any view: its constructor sets LocalizationService.Instance, which the views read.
            var loc = services.GetRequiredService<LocalizationService>();
            // A lookup that returns the key itself is treated as missing: for example, loc["X"]
            // returning "X" gives null, letting Core code tell an untranslated key from a
            // translation.
            SollaTro.Core.Localization.Resolve = key => loc[key] is var text && text != key ? text : null;

            // The tray icon (App.axaml) binds to the application's data context.
            DataContext = services.GetRequiredService<TrayIconViewModel>();

            // The splash is shown synchronously, before the slow session restore starts.
            var splash = new SplashWindow();
            splash.Show();
            // Subscribed before start-up work, so shutdown cleanup runs even if the program exits
            // while StartAsync is still pending.
            desktop.Exit += (_, _) => OnExit(services);
            // Background priority lets the dispatcher render the splash before StartAsync begins.
            Dispatcher.UIThread.Post(() => StartAsync(desktop, splash, services), DispatcherPriority.Background);
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Runs as a dispatcher callback on the UI thread; nothing awaits it.
    /// </summary>
    private static async void StartAsync(IClassicDesktopStyleApplicationLifetime desktop, SplashWindow splash, IServiceProvider services)
    {
        // RestoreSession may block on token refresh, so it runs on the thread pool; the await
        // resumes on the UI thread before any window is created.
        var action = await Task.Run(() => RestoreSession(services));

        var chrome = services.GetRequiredService<IWindowChromeService>();
        // The main window is created only after the session decision, with ShellViewModel as its
        // data context.
        var window = new MainWindow { DataContext = services.GetRequiredService<ShellViewModel>() };
        // The chrome service gets the window before it is shown, so its later ShowWindow calls
        // have a window to act on.
        chrome.AttachWindow(window);
        // Setting MainWindow makes it the desktop lifetime's main window.
        desktop.MainWindow = window;
        window.Show();
        // The splash closes only after the main window is shown, so a window is open throughout
        // the start.
        splash.Close();

        var navigation = services.GetRequiredService<INavigationService>();
        // Only Login goes to the starter; every other action, online or offline, opens the main
        // shell.
        if (action == SessionStartupAction.Login)
            navigation.NavigateToStarter();
        else
            navigation.NavigateToMain();

        // A second launch asks this instance to show its window.
        new SingleInstanceActivation().Start(() => Dispatcher.UIThread.Post(chrome.ShowWindow));
        // Old installer cleanup is the last start step, after the window and navigation are in
        // place.
        services.GetRequiredService<ISelfUpdateService>().CleanupStaleInstaller();
    }

    /// <summary>
    /// Called from the lifetime's Exit event on the UI thread, so each step below blocks until it
    /// finishes.
    /// </summary>
    private static void OnExit(IServiceProvider services)
    {
        // Token refresh stops first, so no refresh starts while realtime is being closed.
        services.GetRequiredService<SessionTokenRefreshService>().Stop();
        // Waits at most two seconds for realtime disposal; when the wait times out, Wait returns
        // false and shutdown continues.
        services.GetRequiredService<IRealtimeService>().DisposeAsync().AsTask().Wait(TimeSpan.FromSeconds(2));
        // Settings are saved last, after the services above have stopped.
        services.GetRequiredService<ISettingsService>().Save();
    }
}
