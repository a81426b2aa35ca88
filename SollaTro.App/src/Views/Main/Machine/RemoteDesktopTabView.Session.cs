/*
 * Ties one remote desktop tab's view model to its embedded RDP host. A new DataContext detaches
 * the old view model, subscribes to the new one's reconnect, fullscreen and property events, and
 * schedules a connect. SyncConnection then starts either WebRTC or, off macOS and once per
 * connection, the RDP client. The _rdpStarted flag and a two-second ignore window stop a
 * deliberate disconnect, from a reconnect or a detach, from being reported as a lost connection.
 * Events from the RDP host are posted to the UI thread before they touch the view model.
 */
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using SollaTro.App.ViewModels.Main.Machine;

namespace SollaTro.App.Views.Main.Machine;

/// <summary>
/// The tab's session: follows its view model (connect, reconnect, fallback, fullscreen/detach of the
/// WebRTC surface), starts the embedded RDP client, and reports a lost connection once.
/// </summary>
public partial class RemoteDesktopTabView
{
    private RemoteDesktopTabViewModel? _viewModel;
    private int _connectGeneration;
    private CancellationTokenSource? _connectRetryCts;
    /// <summary>
    /// Disconnected events that arrive before this time are dropped. A reconnect at time t ignores
    /// them until t plus two seconds, which covers the teardown of the old client.
    /// </summary>
    private DateTimeOffset _ignoreRdpDisconnectUntil;
    private bool _lossNotified;
    /// <summary>
    /// Set when the RDP client is started for the current connection. It blocks a second start and
    /// makes OnRdpDisconnected ignore disconnects when no client was started.
    /// </summary>
    private bool _rdpStarted;

    public RemoteDesktopTabView()
    {
        InitializeComponent();
        // The null check covers a log line that arrives after Detach has cleared the view model.
        RdpHost.LogLine += line => Dispatcher.UIThread.Post(() => _viewModel?.AppendFreerdpLog(line));
        RdpHost.Disconnected += (_, _) => Dispatcher.UIThread.Post(OnRdpDisconnected);
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        // Setting the same view model again does nothing, so its handlers are not subscribed
        // twice.
        if (ReferenceEquals(DataContext, _viewModel)) return;
        // Also runs when the new DataContext is null or of another type, which leaves the view
        // with no view model and no client.
        Detach();
        if (DataContext is not RemoteDesktopTabViewModel viewModel) return;
        _viewModel = viewModel;
        viewModel.ReconnectRequested += OnReconnectRequested;
        viewModel.FullscreenRequested += OnFullscreenRequested;
        // The detached-window hook ignores its arguments and always opens the WebRTC surface in a
        // normal window.
        viewModel.OpenDetachedWindow = (_, _, _) => OpenWebRtcSurface(fullscreen: false);
        viewModel.PropertyChanged += OnViewModelPropertyChanged;
        ScheduleConnectUntilReady();
    }

    /// <summary>Starts the current connection: WebRTC (which falls back to RDP off Windows) or the embedded RDP client.</summary>
    private void SyncConnection()
    {
        if (_viewModel is not { } viewModel) return;
        var connection = viewModel.Connection;
        if (connection.Protocol == RemoteDesktopProtocol.WebRtcDirect)
        {
            StartWebRtc(connection);
            return;
        }
        // The client is not started on macOS. Once started, it stays up until a reconnect or
        // Detach resets _rdpStarted.
        if (OperatingSystem.IsMacOS() || _rdpStarted) return;
        _rdpStarted = true;
        RdpHost.Connect(BuildRdpOptions(connection));
        ScheduleEmbeddedLayoutRefresh(RdpHost);
    }

    private void OnReconnectRequested(object? sender, EventArgs e)
    {
        if (_viewModel is null) return;
        _ignoreRdpDisconnectUntil = DateTimeOffset.UtcNow.AddSeconds(2);
        RdpHost.Disconnect();
        // Resetting the flag lets the scheduled connect start a new client.
        _rdpStarted = false;
        _lossNotified = false;
        _viewModel.ClearConnectionLost();
        ScheduleConnectUntilReady();
    }

    /// <summary>Fullscreen moves the WebRTC surface into its own window; the RDP client stays in the tab.</summary>
    private void OnFullscreenRequested(object? sender, EventArgs e)
    {
        if (_viewModel?.IsWebRtc == true)
            OpenWebRtcSurface(fullscreen: true);
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // When this tab becomes selected again, the embedded client's layout is re-arranged; the
        // client keeps its start size.
        if (e.PropertyName == nameof(RemoteDesktopTabViewModel.IsSelected) && _viewModel?.IsSelected == true)
            RdpHost.RefreshEmbeddedLayout();
    }

    private void OnRdpDisconnected()
    {
        // A loss is reported only when a view model is attached, the ignore window has passed and
        // a client was started.
        if (_viewModel is not { } viewModel || DateTimeOffset.UtcNow < _ignoreRdpDisconnectUntil || !_rdpStarted)
            return;
        viewModel.MarkConnectionLost();
        NotifyLostConnection(viewModel);
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        Detach();
        base.OnDetachedFromVisualTree(e);
    }

    private void Detach()
    {
        // Cancels pending connect retries and stops the client. _rdpStarted is reset so the next
        // view model can start a client of its own.
        _connectRetryCts?.Cancel();
        _connectGeneration++;
        _rdpStarted = false;
        RdpHost.Disconnect();
        if (_viewModel is { } old)
        {
            old.ReconnectRequested -= OnReconnectRequested;
            old.FullscreenRequested -= OnFullscreenRequested;
            old.PropertyChanged -= OnViewModelPropertyChanged;
            old.OpenDetachedWindow = null;
        }
        _viewModel = null;
    }
}
