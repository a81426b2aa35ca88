/*
 * Code-behind for a remote-desktop tab that connects either through an embedded RDP host or a
 * WebRTC session, with RDP as the fallback. RDP connection options are built from connection info
 * plus the machine's stored password, and a cancellable background loop keeps calling
 * SyncConnection on the UI thread until the RDP host reports connected. The WebRTC path creates an
 * offer, exchanges it over HTTP signaling, applies the answer and candidates, and then sends local
 * candidates. Every await is followed by a check against _connectGeneration so that a newer start
 * silently overrides an older one. The WebRTC host control can be moved into a separate window and
 * is put back into VideoLayer when that window closes.
 */
using Avalonia.Controls;
using SollaTro.App.Messaging;
using SollaTro.App.Services;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.Core.Entity.Response;
using SollaTro.Rdp;
using SollaTro.WebRtc;
using CommunityToolkit.Mvvm.Messaging;

namespace SollaTro.App.Views.Main.Machine;

public partial class RemoteDesktopTabView : UserControl
{
    /// <summary>
    /// Surfaces the loss of an established session exactly once.
    /// </summary>
    private void NotifyLostConnection(RemoteDesktopTabViewModel viewModel)
    {
        // Once _lossNotified is set, later calls send nothing, so several disconnect signals
        // produce a single warning.
        if (_lossNotified)
        {
            return;
        }
        _lossNotified = true;
        WeakReferenceMessenger.Default.Send(new NotificationMessage(
            string.Format(LocalizationService.Instance["Machine.RemoteTab.LostConnectionFormat"], viewModel.MachineName),
            NotificationLevel.Warning));
    }

    private RdpConnectionOptions BuildRdpOptions(RemoteDesktopConnectionInfo connection)
    {
        // The password always comes from the view model's machine, never from the connection info;
        // without a view model it is empty.
        var storedPassword = _viewModel?.Machine.RemotePassword ?? string.Empty;
        var username = connection.Username ?? string.Empty;
        var domain = connection.Domain ?? string.Empty;
        if (string.IsNullOrWhiteSpace(domain))
        {
            var separator = username.IndexOf('\\');
            if (separator > 0 && separator < username.Length - 1)
            {
                domain = username[..separator];
                username = username[(separator + 1)..];
            }
        }
        return new RdpConnectionOptions
        {
            Host = connection.Host,
            Port = connection.Port,
            Username = username,
            Password = storedPassword ?? string.Empty,
            Domain = domain,
            IsGateway = connection.IsGateway,
#pragma warning disable CS0618
            GatewayHostname = connection.GatewayHostname
#pragma warning restore CS0618
        };
    }

    private void ScheduleConnectUntilReady()
    {
        // Cancelling the previous token stops any earlier retry loop, so at most one loop keeps
        // polling.
        _connectRetryCts?.Cancel();
        _connectRetryCts = new CancellationTokenSource();
        var token = _connectRetryCts.Token;
        _ = Task.Run(async () =>
        {
            try
            {
                // Forty attempts with 150 ms pauses between them give about 6 seconds of polling,
                // plus the time spent in each UI dispatch.
                const int maxAttempts = 40;
                for (var attempt = 0; attempt < maxAttempts && !token.IsCancellationRequested; attempt++)
                {
                    var connected = false;
                    await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        // Here connected only means "stop retrying": a cancelled token or a
                        // missing connection ends the loop.
                        if (token.IsCancellationRequested || _viewModel?.Connection == null)
                        {
                            connected = true;
                            return;
                        }

                        // For WebRTC, or on macOS, one SyncConnection call is enough and there is
                        // no polling.
                        if (_viewModel.Connection.Protocol == RemoteDesktopProtocol.WebRtcDirect
                            || OperatingSystem.IsMacOS())
                        {
                            SyncConnection();
                            connected = true;
                            return;
                        }

                        var rdp = this.FindControl<FreeRdpHost>("RdpHost");
                        // A host that is not found leaves connected false and the loop tries
                        // again; an already connected host ends the loop.
                        if (rdp == null || rdp.IsConnected)
                        {
                            connected = rdp?.IsConnected ?? false;
                            return;
                        }
                        SyncConnection();
                        connected = rdp.IsConnected;
                    });

                    if (connected)
                        return;

                    // The delay is tied to the token, so cancelling it throws
                    // OperationCanceledException, which the empty catch absorbs.
                    await Task.Delay(150, token);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }, token);
    }

    private void ScheduleEmbeddedLayoutRefresh(FreeRdpHost rdpHost)
    {
        // Both passes use forceNotify = true, so every pass refreshes the embedded layout and the
        // embedded view; the second pass at 1500 ms covers layout that settles late.
        foreach (var (delay, forceNotify) in new[] { (500, true), (1500, true) })
        {
            _ = Task.Run(async () =>
            {
                await Task.Delay(delay);
                await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // A detached session lives in its own window, so the embedded host is not
                    // refreshed.
                    if (_viewModel?.IsDetached == true)
                    {
                        return;
                    }
                    if (_viewModel.IsFullscreen && forceNotify)
                    {
                        _viewModel.NotifyFullscreenActive();
                    }
                    rdpHost.RefreshEmbeddedLayout();
                    if (forceNotify)
                    {
                        rdpHost.RefreshEmbedded();
                    }
                });
            });
        }
    }

    private void StartWebRtc(RemoteDesktopConnectionInfo connection)
    {
        // While the tab is fullscreen or detached, WebRTC is not started from here.
        if (_viewModel!.IsFullscreen || _viewModel.IsDetached)
        {
            return;
        }
        var host = this.FindControl<WebRtcSessionHost>("WebRtcHost");
        if (host == null || host.IsSessionActive)
        {
            return;
        }
        if (!OperatingSystem.IsWindows())
        {
            // Native WebRTC is Windows-only; other platforms fall back to RDP.
            _viewModel.FallbackToRdp();
            return;
        }
        // Incrementing the generation makes any StartWebRtcAsync still running see a mismatch
        // after its next await and stop.
        var generation = ++_connectGeneration;
        WebRtcDiagnostics.Info(
            $"start machine={connection.MachineId} address={connection.Host}:{connection.Port} session={connection.WebRtcSessionId}");
        // The task is fire-and-forget; StartWebRtcAsync catches its own exceptions and turns them
        // into a fallback.
        _ = StartWebRtcAsync(host, connection, generation);
    }

    private async Task StartWebRtcAsync(
        WebRtcSessionHost host, RemoteDesktopConnectionInfo connection, int generation)
    {
        try
        {
            // Removing the handler before adding it keeps repeated starts from attaching
            // OnWebRtcIceFailed more than once.
            host.IceFailed -= OnWebRtcIceFailed;
            host.IceFailed += OnWebRtcIceFailed;
            var offer = await host.CreateOfferAsync();
            if (generation != _connectGeneration || _viewModel == null)
                return;

            // The session id must parse as a Guid; if it does not, or the offer is empty, the tab
            // falls back without signaling.
            if (string.IsNullOrWhiteSpace(offer) || !Guid.TryParse(connection.WebRtcSessionId, out var sessionId))
            {
                WebRtcDiagnostics.Fallback(connection.MachineId, "offer-or-session-missing");
                FallbackWebRtc("Machine.Connect.WebRtcFailed");
                return;
            }
            WebRtcDiagnostics.Offer(connection.MachineId, offer.Length);

            var answer = await TrySignalWebRtcViaHttpAsync(connection, sessionId, "offer", offer, null);
            if (generation != _connectGeneration)
                return;

            // A missing, not-ok, or SDP-less answer falls back to RDP.
            if (answer?.Ok != true || string.IsNullOrWhiteSpace(answer.Sdp))
            {
                var machineId = connection.MachineId;
                WebRtcDiagnostics.Fallback(
                    machineId, $"signal-failed ok={answer?.Ok}");
                FallbackWebRtc("Machine.Connect.WebRtcFailed");
                return;
            }
            WebRtcDiagnostics.Answer(
                connection.MachineId, answer.Ok, answer.Sdp?.Length ?? 0,
                answer.Candidates?.Length ?? 0);

            if (answer.Candidates != null)
            {
                foreach (var candidate in answer.Candidates)
                {
                    // Each signaled candidate is copied into the host's own candidate type before
                    // it is added.
                    host.AddRemoteCandidate(new TalbeMex.Core.WebRtcIceCandidate
                    {
                        Candidate = candidate.Candidate,
                        SdpMid = candidate.SdpMid,
                        SdpMLineIndex = candidate.SdpMLineIndex
                    });
                }
            }

            // A superseded generation stops quietly; a rejected answer takes the fallback path,
            // and FallbackWebRtc returns early once the tab is no longer in WebRTC mode.
            var accepted = await host.AcceptAnswerAsync(answer.Sdp);
            if (generation != _connectGeneration)
                return;
            if (!accepted)
            {
                WebRtcDiagnostics.Fallback(connection.MachineId, "answer-rejected");
                FallbackWebRtc("Machine.Connect.WebRtcFailed");
                return;
            }
            // Local candidates are drained only after the answer is accepted and are then sent one
            // at a time; the signaling results are not checked.
            var localCandidates = host.DrainLocalCandidates().ToList();
            WebRtcDiagnostics.LocalCandidates(connection.MachineId, localCandidates.Count);
            foreach (var candidate in localCandidates)
            {
                await TrySignalWebRtcViaHttpAsync(connection, sessionId, "candidate", null, candidate);
            }
        }
        catch (Exception ex)
        {
            WebRtcDiagnostics.Error($"connect error machine={connection.MachineId}", ex);
            // Errors from a superseded generation are logged but cause no fallback.
            if (generation == _connectGeneration)
                FallbackWebRtc("Machine.Connect.WebRtcFailed");
        }
    }

    private void FallbackWebRtc(string localizationKey)
    {
        // The IsWebRtc guard turns repeated calls, such as an ICE failure arriving after a
        // fallback, into no-ops.
        if (_viewModel == null || !_viewModel.IsWebRtc)
            return;

        WebRtcDiagnostics.Fallback(_viewModel.MachineId, localizationKey);
        // _ignoreRdpDisconnectUntil is set to 20 seconds ahead before the switch to RDP.
        _ignoreRdpDisconnectUntil = DateTimeOffset.UtcNow.AddSeconds(20);
        WeakReferenceMessenger.Default.Send(new NotificationMessage(
            LocalizationService.Instance[localizationKey], NotificationLevel.Warning));
        _viewModel.FallbackToRdp();
    }

    private void OnWebRtcIceFailed(object? sender, EventArgs e)
    {
        // IceFailed may be raised off the UI thread, so the fallback is posted to the dispatcher.
        Avalonia.Threading.Dispatcher.UIThread.Post(
            () => FallbackWebRtc("Machine.Connect.WebRtcIceFailed"));
    }

    private Action OpenWebRtcSurface(bool fullscreen)
    {
        var host = this.FindControl<WebRtcSessionHost>("WebRtcHost");
        var home = this.FindControl<Grid>("VideoLayer");
        if (host == null || home == null || _viewModel == null)
        {
            // A no-op close action lets callers invoke the result without checking for null.
            return () => { };
        }

        var window = new WebRtcSurfaceWindow();
        window.Initialize($"{_viewModel.MachineId} - {_viewModel.MachineName}", fullscreen);
        window.Attach(host);
        if (fullscreen)
        {
            _viewModel.NotifyFullscreenOpened(window.Close);
        }

        // On Closing, the host is returned to the VideoLayer grid before the window goes away;
        // Closed then reports fullscreen or detached closure to the view model.
        window.Closing += (_, _) => window.Return(host, home);
        window.Closed += (_, _) =>
        {
            if (fullscreen) _viewModel.NotifyFullscreenClosed();
            else _viewModel.NotifyDetachedWindowClosed();
        };
        window.Show();

        // The caller receives the window's Close so it can end the surface later.
        return window.Close;
    }
}
