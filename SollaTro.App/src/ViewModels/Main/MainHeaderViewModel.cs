using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Main.Notification;

namespace SollaTro.App.ViewModels.Main;

/// <summary>
/// The shell's header: the bell with its unread badge and notifications popover, the settings
/// dialog and sign-out.
/// </summary>
public sealed partial class MainHeaderViewModel : ViewModelBase, IRecipient<CloseNotificationsPopoverMessage>
{
    private readonly ISessionService _session;
    private readonly IServiceProvider _services;

    [ObservableProperty]
    private bool _isNotificationsOpen;

    public MainHeaderViewModel(NotificationsPopoverViewModel notifications, ISessionService session, IServiceProvider services)
    {
        Notifications = notifications;
        _session = session;
        _services = services;
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    public NotificationsPopoverViewModel Notifications { get; }

    public string Username => _session.Username;

    /// <summary>Closes the popover and loads the new user's notifications.</summary>
    public void ResetForNewSession()
    {
        IsNotificationsOpen = false;
        Notifications.Clear();
        OnPropertyChanged(nameof(Username));
        _ = Notifications.RefreshAsync();
    }

    public void Receive(CloseNotificationsPopoverMessage message) => IsNotificationsOpen = false;

    partial void OnIsNotificationsOpenChanged(bool value)
    {
        if (value)
            _ = Notifications.RefreshAsync();
    }

    [RelayCommand]
    private void ToggleNotifications() => IsNotificationsOpen = !IsNotificationsOpen;

    [RelayCommand]
    private void OpenSettings() => OnOpenSettings();

    /// <summary>
    /// Opens the settings dialog; written in ViewModels/Main/Settings/MainHeaderViewModel.Settings.cs,
    /// which builds with the settings view models. Without them the entry does nothing.
    /// </summary>
    partial void OnOpenSettings();

    [RelayCommand]
    private void SignOut() => WeakReferenceMessenger.Default.Send(new SignOutRequestedMessage());
}
