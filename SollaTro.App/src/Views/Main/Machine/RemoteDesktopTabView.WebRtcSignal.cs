/*
 * Sends one WebRTC signaling message (a kind plus an optional SDP or ICE candidate) for a remote
 * desktop session through the rental service's HTTP call. It returns the server's signal payload,
 * or null after logging a warning when the call fails or brings back no payload.
 */
using System;
using System.Buffers;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Platform;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Rendering.Composition;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.ComponentModel;
using TalbeMex.Core;
using SollaTro.App.Converters.Machine;
using SollaTro.App.Services;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.Rdp;

namespace SollaTro.App.Views.Main.Machine;

public partial class RemoteDesktopTabView : UserControl
{
    private async Task<WebRtcSignalEntity?> TrySignalWebRtcViaHttpAsync(
        RemoteDesktopConnectionInfo connection,
        Guid sessionId,
        string kind,
        string? sdp,
        WebRtcIceCandidate? candidate)
    {
        var session = App.Services.GetRequiredService<ISessionService>();
        var rental = App.Services.GetRequiredService<IRentalManager>();

        // MachineId falls back to the view model's id when the connection's id is not above zero,
        // and to 0 when there is no view model. Candidate fields stay null when no candidate is
        // passed.
        var request = new SignalWebRtcSessionRequest
        {
            AccessToken = session.AccessToken ?? string.Empty,
            DeviceInformation = DeviceInformationBuilder.Build(),
            MachineId = connection.MachineId > 0
                ? connection.MachineId
                : (_viewModel?.MachineId ?? 0L),
            SessionId = sessionId,
            Token = connection.WebRtcToken,
            Kind = kind,
            Sdp = sdp,
            Candidate = candidate?.Candidate,
            SdpMid = candidate?.SdpMid,
            SdpMLineIndex = candidate?.SdpMLineIndex,
        };

        // Task.Run moves the synchronous SignalWebRtcSession call off the calling thread.
        var result = await Task.Run(() => rental.SignalWebRtcSession(request));
        if (result.Result != ExecutionResult.Status.Success)
        {
            var body = result.Data?.ToString();
            // Failure details are cut to 400 characters to keep the warning short; a
            // 1,000-character body logs only characters 0 to 399.
            if (!string.IsNullOrWhiteSpace(body) && body.Length > 400)
            {
                body = body[..400];
            }

            WebRtcDiagnostics.Warn(
                $"http signal failed kind={kind} machine={request.MachineId} result={result.Result} detail={body ?? "-"}");
            return null;
        }

        var dataRaw = result.Data?.ToString();
        // Data is read as JSON text for SignalWebRtcSessionResponse, and only its inner Data is
        // returned. Invalid JSON makes DeserializeObject throw to the caller.
        var signal = string.IsNullOrWhiteSpace(dataRaw)
            ? null
            : Newtonsoft.Json.JsonConvert.DeserializeObject<SignalWebRtcSessionResponse>(dataRaw)?.Data;

        if (signal is null)
        {
            WebRtcDiagnostics.Warn($"http signal empty body kind={kind} machine={request.MachineId}");
        }

        return signal;
    }
}
