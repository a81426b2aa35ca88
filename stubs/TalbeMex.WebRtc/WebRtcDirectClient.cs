// Plain stand-in for the maker's TalbeMex.WebRtc package (a managed WebRTC stack), which is not
// served. It holds only the members SollaTro.WebRtc.WebRtcSessionHost calls. It opens no peer
// connection: CreateOfferAsync refuses, so a session never starts and the desktop falls back to
// RDP, as it already does off Windows.
using TalbeMex.Core;

namespace TalbeMex.WebRtc;

public sealed class WebRtcDirectClient : IAsyncDisposable
{
    private WebRtcDirectClient()
    {
    }

    /// <summary>Raised with true once ICE connects, false when it drops. Never raised here.</summary>
    public event Action<bool>? IceConnectedChanged;

    /// <summary>One H.264 Annex-B access unit per call. Never raised here.</summary>
    public event Action<byte[]>? VideoFrame;

    public string? LocalSdp => null;

    public IEnumerable<WebRtcCandidateInit> LocalCandidates => [];

    public static Task<WebRtcDirectClient> CreateOfferAsync(CancellationToken cancellationToken = default) =>
        Task.FromException<WebRtcDirectClient>(
            new PlatformNotSupportedException("No WebRTC stack in this build; use RDP."));

    public Task<bool> AcceptAnswerAsync(string sdp, CancellationToken cancellationToken = default) =>
        Task.FromResult(false);

    public void AddCandidate(WebRtcIceCandidate candidate)
    {
    }

    public void SendInput(WebRtcInputMessage message)
    {
    }

    public ValueTask DisposeAsync() => ValueTask.CompletedTask;
}

/// <summary>A local ICE candidate in the W3C RTCIceCandidateInit shape.</summary>
public sealed class WebRtcCandidateInit
{
    public string candidate { get; init; } = string.Empty;
    public string? sdpMid { get; init; }
    public ushort sdpMLineIndex { get; init; }
}
