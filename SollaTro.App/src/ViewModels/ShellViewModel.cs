using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Styling;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.LoadingOverlay;
using SollaTro.App.Services.Navigation;
using SollaTro.App.Services.Notifications;
using SollaTro.App.Services.Settings;
using SollaTro.App.Services.Theming;
using SollaTro.App.Services.WindowChrome;

namespace SollaTro.App.ViewModels;

/// <summary>
/// The main window's DataContext: the page the navigation shows, the dialog and loading overlays,
/// the toasts, and the window chrome and theme commands the views reach through $parent[Window].
/// </summary>
public sealed partial class ShellViewModel : ViewModelBase
{
    private static readonly TimeSpan ToastLifetime = TimeSpan.FromSeconds(4);

    private readonly ISettingsService _settings;
    private readonly IWindowChromeService _chrome;
    private readonly IDesktopNotificationService _desktopNotifications;

    [ObservableProperty]
    private bool _isLightTheme;

    [ObservableProperty]
    private bool _isMaximized;

    public ShellViewModel(INavigationService navigation, DialogService dialogs, LoadingOverlayService loadingOverlay,
        ISettingsService settings, IWindowChromeService chrome, IDesktopNotificationService desktopNotifications)
    {
        Navigation = navigation;
        Dialogs = dialogs;
        LoadingOverlay = loadingOverlay;
        _settings = settings;
        _chrome = chrome;
        _desktopNotifications = desktopNotifications;
        _isLightTheme = settings.Current.IsLightMode;
        navigation.PropertyChanged += (_, _) => OnPropertyChanged(nameof(IsOnStarter));
        WeakReferenceMessenger.Default.Register<ShellViewModel, NotificationMessage>(this, (r, m) => Dispatcher.UIThread.Post(() => r.ShowToast(m)));
    }

    public INavigationService Navigation { get; }
    public DialogService Dialogs { get; }
    public LoadingOverlayService LoadingOverlay { get; }
    public ObservableCollection<NotificationItem> Notifications { get; } = [];

    /// <summary>The starter has no window buttons of its own; the window shows minimize and close over it.</summary>
    public bool IsOnStarter => Navigation.CurrentViewModel is StarterViewModel;

    /// <summary>Sets the application theme and re-runs the bindings that follow ThemeVariantSignal.</summary>
    public static void ApplyTheme(bool light)
    {
        var variant = light ? ThemeVariant.Light : ThemeVariant.Dark;
        if (Application.Current is { } app)
            app.RequestedThemeVariant = variant;
        ThemeVariantSignal.Instance.Set(variant);
    }

    private async void ShowToast(NotificationMessage message)
    {
        // A hidden window (closed to the tray) cannot show a toast: the desktop's notification does, where it has one.
        if (Application.Current?.ApplicationLifetime is Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime { MainWindow.IsVisible: false }
            && await _desktopNotifications.TryShowAsync(message.Message, message.Level))
            return;
        var item = new NotificationItem(Guid.NewGuid(), message.Message, message.Level);
        Notifications.Add(item);
        await Task.Delay(ToastLifetime);
        Notifications.Remove(item);
    }

    [RelayCommand]
    private void ToggleTheme()
    {
        IsLightTheme = !IsLightTheme;
        _settings.Current.IsLightMode = IsLightTheme;
        _settings.Save();
        ApplyTheme(IsLightTheme);
    }

    [RelayCommand]
    private void Minimize() => _chrome.Minimize();

    [RelayCommand]
    private void ToggleMaximize() => _chrome.ToggleMaximizeRestore();

    [RelayCommand]
    private void Close() => _chrome.Close();
}
