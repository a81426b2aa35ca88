/*
 * Holds the state of one remote desktop tab for a machine and decides whether its embedded RDP or
 * WebRTC host is shown. Being detached, hidden for a dialog, fullscreen or having lost the
 * connection each hide both hosts, and the protocol decides which host may show. The view handles
 * the reconnect, fullscreen and close events and reports back through the Notify methods, while
 * the view model keeps the close callbacks for the windows it asked to open. Dialog service events
 * hide the feed while a dialog is up, and Disconnect unsubscribes from them before raising
 * CloseRequested.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.App.Services.Dialog;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.ViewModels.Main.Machine;

public sealed partial class RemoteDesktopTabViewModel : ViewModelBase
{
    private readonly IDialogService _dialogs;
    private readonly IServiceProvider _services;
    /// <summary>
    /// Close callbacks come from OpenDetachedWindow or NotifyFullscreenOpened and are nulled once
    /// used, so no window is closed twice through them.
    /// </summary>
    private Action? _closeDetachedWindow;
    private Action? _closeFullscreenWindow;
    /// <summary>
    /// Set by Disconnect so that a detached window closing during teardown does not raise
    /// ReconnectRequested.
    /// </summary>
    private bool _isClosing;

    [ObservableProperty]
    private MachineDto _machine;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ConnectionEndpointSummary))]
    private RemoteDesktopConnectionInfo _connection;

    public long MachineId { get; }
    public string MachineName { get; }
    public string ConnectionEndpointSummary
    {
        get
        {
            var c = Connection;
            // Example: a direct connection to host pc1 on port 3389 as user admin with no domain
            // gives "<protocol> pc1:3389 user=admin gateway=none (direct WAN)".
            var gw = c.IsGateway ? $" gateway={c.GatewayHostname}" : " gateway=none (direct WAN)";
            var domain = string.IsNullOrWhiteSpace(c.Domain) ? "" : $" domain={c.Domain}";
            return $"{c.Protocol} {c.Host}:{c.Port} user={c.Username}{domain}{gw}";
        }
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsRdpHostVisible), nameof(IsWebRtcHostVisible))]
    private bool _isDetached;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsRdpHostVisible), nameof(IsWebRtcHostVisible))]
    private bool _hideRdpFeed;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsRdpHostVisible), nameof(IsWebRtcHostVisible))]
    private bool _isFullscreen;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsRdpHostVisible), nameof(IsWebRtcHostVisible))]
    private bool _isConnectionLost;

    [ObservableProperty]
    private bool _isSelected;

    [ObservableProperty]
    private string _connectionStatusLog = string.Empty;

    public bool IsWebRtc => Connection.Protocol == RemoteDesktopProtocol.WebRtcDirect;

    public bool IsRdpHostVisible => !IsWebRtc && !IsDetached && !HideRdpFeed && !IsFullscreen && !IsConnectionLost;

    public bool IsWebRtcHostVisible => IsWebRtc && !IsDetached && !HideRdpFeed && !IsFullscreen && !IsConnectionLost;

    public void MarkConnectionLost()
    {
        IsConnectionLost = true;
        // Replaces the whole log rather than appending, so the lost state is the only status
        // shown.
        ConnectionStatusLog = "LOST CONNECTION ← " + ConnectionEndpointSummary;
    }

    public void ClearConnectionLost() => IsConnectionLost = false;

    public void AppendFreerdpLog(string? line)
    {
        if (string.IsNullOrWhiteSpace(line))
            return;

        // Once the log starts with "Connected", later lines are dropped unless they contain
        // "ERRCONNECT" or "error", so routine output cannot bury a successful status.
        if (ConnectionStatusLog?.StartsWith("Connected", StringComparison.OrdinalIgnoreCase) == true
            && line.Contains("ERRCONNECT", StringComparison.OrdinalIgnoreCase) == false
            && line.Contains("error", StringComparison.OrdinalIgnoreCase) == false)
        {
            return;
        }
        var next = string.IsNullOrWhiteSpace(ConnectionStatusLog) ? line.Trim() : $"{ConnectionStatusLog} | {line.Trim()}";
        // Caps the log length: a 250-character result keeps its last 200 characters behind an
        // ellipsis, giving 201 characters.
        if (next.Length > 220)
            next = "…" + next[^200..];
        ConnectionStatusLog = next;
    }

    public event EventHandler? ReconnectRequested;

    /// <summary>
    /// Called with the connection, machine id and name; it must return an action that closes the
    /// window it opened, which Detach stores.
    /// </summary>
    public Func<RemoteDesktopConnectionInfo, long?, string?, Action>? OpenDetachedWindow { get; set; }
    public event EventHandler? FullscreenRequested;
    public event EventHandler? CloseRequested;

    public RemoteDesktopTabViewModel(
        IDialogService dialogs,
        IServiceProvider services,
        MachineDto machine,
        RemoteDesktopConnectionInfo connection)
    {
        _dialogs = dialogs;
        _services = services;
        MachineId = machine.Id;
        MachineName = machine.Name;
        _machine = machine;
        _connection = connection;
        _connectionStatusLog = "Connecting → " + ConnectionEndpointSummary;

        _dialogs.DialogOpened += OnDialogOpened;
        _dialogs.DialogClosed += OnDialogClosed;
    }

    private void OnDialogOpened()
    {
        // A selected, embedded, non-fullscreen RDP tab keeps its feed when the concrete
        // DialogService already has a current dialog; in every other case an opening dialog hides
        // the feed.
        if (IsSelected && !IsWebRtc && !IsDetached && !IsFullscreen)
        {
            if (_dialogs is DialogService ds && ds.CurrentDialog is not null)
                return;
        }

        HideRdpFeed = true;
    }

    private void OnDialogClosed() => HideRdpFeed = false;

    [RelayCommand]
    private void Disconnect()
    {
        // Unsubscribing first keeps dialog events from changing the visibility of a tab that is
        // being closed.
        _dialogs.DialogOpened -= OnDialogOpened;
        _dialogs.DialogClosed -= OnDialogClosed;
        // Set before the detached window is closed, so its NotifyDetachedWindowClosed callback
        // skips the reconnect.
        _isClosing = true;
        CloseFullscreenWindowIfOpen();
        CloseDetachedWindowIfOpen();
        CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    [RelayCommand]
    private void Reconnect() => ReconnectRequested?.Invoke(this, EventArgs.Empty);

    [RelayCommand]
    private void Fullscreen()
    {
        // Works as a toggle: when fullscreen it closes the window here, otherwise it only asks the
        // view, which is expected to answer with NotifyFullscreenOpened.
        if (IsFullscreen)
        {
            CloseFullscreenWindowIfOpen();
            return;
        }

        FullscreenRequested?.Invoke(this, EventArgs.Empty);
    }

    public void NotifyFullscreenOpened(Action closeWindow)
    {
        _closeFullscreenWindow = closeWindow;
        IsFullscreen = true;
    }

    /// <summary>
    /// Clears the flag but keeps the stored close callback, unlike NotifyFullscreenClosed.
    /// </summary>
    public void NotifyFullscreenReturning() => IsFullscreen = false;

    /// <summary>Re-announces an active fullscreen (the view refreshes the embedded layout after it).</summary>
    public void NotifyFullscreenActive() => OnPropertyChanged(nameof(IsFullscreen));

    public void NotifyFullscreenClosed()
    {
        _closeFullscreenWindow = null;
        IsFullscreen = false;
    }

    [RelayCommand]
    private Task OpenRenewal()
    {
        var vm = _services.GetRequiredService<RenewMachineDialogViewModel>();
        vm.Initialize(Machine);
        return _dialogs.ShowAsync<RenewMachineDialogResult>(vm);
    }

    [RelayCommand]
    private async Task CopyUserPassword()
    {
        var password = Machine.RemotePassword;
        // Nothing is copied and no notification appears when the machine has no remote password.
        if (string.IsNullOrWhiteSpace(password))
            return;

        await _services.GetRequiredService<IClipboardService>().SetTextAsync(password);
        Notify(LocalizationService.Instance["Machine.RemoteTab.CopyUserPasswordDone"], NotificationLevel.Info);
    }

    [RelayCommand]
    private Task OpenSettings()
    {
        var dialog = _services.GetRequiredService<SettingsDialogWarmup>().Prepare(Machine);
        return _dialogs.ShowAsync<SettingsMachineDialogResult>(dialog);
    }

    [RelayCommand]
    private async Task DownloadRdp()
    {
        var dialog = _services.GetRequiredService<ConnectMachineDialogViewModel>();
        dialog.Initialize(Machine, startInDownloadMode: true);
        var downloadResult = await _dialogs.ShowAsync<ConnectMachineDialogResult>(dialog);
        // A null result means the dialog was dismissed; otherwise the new connection is stored,
        // OnConnectionChanged refreshes the derived properties, and a reconnect is requested.
        if (downloadResult is null)
            return;
        Connection = downloadResult.Connection;
        ReconnectRequested?.Invoke(this, EventArgs.Empty);
    }

    [RelayCommand]
    private void Detach()
    {
        // Does nothing when already detached or when the view has not supplied a window factory.
        if (IsDetached || OpenDetachedWindow is null)
            return;
        _closeDetachedWindow = OpenDetachedWindow(Connection, MachineId, MachineName);
        IsDetached = true;
    }

    [RelayCommand]
    private void Reattach()
    {
        if (!IsDetached)
            return;
        CloseDetachedWindowIfOpen();
    }

    public void NotifyDetachedWindowClosed()
    {
        _closeDetachedWindow = null;
        IsDetached = false;

        // After the detached window closes, RDP tabs request a reconnect unless Disconnect is
        // under way; WebRTC tabs never do.
        if (_isClosing || Connection.Protocol == RemoteDesktopProtocol.WebRtcDirect)
            return;

        ReconnectRequested?.Invoke(this, EventArgs.Empty);
    }

    private void CloseFullscreenWindowIfOpen()
    {
        // The flag and callback are reset even when no fullscreen window was open.
        _closeFullscreenWindow?.Invoke();
        _closeFullscreenWindow = null;
        IsFullscreen = false;
    }

    private void CloseDetachedWindowIfOpen()
    {
        _closeDetachedWindow?.Invoke();
        _closeDetachedWindow = null;
        IsDetached = false;
    }

    partial void OnConnectionChanged(RemoteDesktopConnectionInfo value)
    {
        OnPropertyChanged(nameof(IsWebRtc));
        OnPropertyChanged(nameof(IsRdpHostVisible));
        OnPropertyChanged(nameof(IsWebRtcHostVisible));
        OnPropertyChanged(nameof(ConnectionEndpointSummary));
        // Seeds the "Connecting" line only when the log is empty, so an existing log survives a
        // connection change.
        if (string.IsNullOrWhiteSpace(ConnectionStatusLog))
            ConnectionStatusLog = "Connecting → " + ConnectionEndpointSummary;
    }

    public void FallbackToRdp()
    {
        // Only a WebRTC connection is swapped for its RDP fallback and followed by a reconnect; on
        // an RDP tab this does nothing.
        if (Connection.Protocol != RemoteDesktopProtocol.WebRtcDirect)
            return;

        Connection = RemoteConnectionFactory.UseRdpFallback(Connection);
        ReconnectRequested?.Invoke(this, EventArgs.Empty);
    }
}
