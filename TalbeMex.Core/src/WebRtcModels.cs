/*
 * Data shapes for WebRTC signaling. A request carries the session id, token, message kind, SDP or
 * one ICE candidate, and a media address and UDP port. A response reports success with optional
 * SDP and candidates, or failure with an error code and message, built through the Success and
 * Fail factories.
 */
namespace TalbeMex.Core;

public sealed class WebRtcSignalRequest
{
    public Guid SessionId { get; set; }
    public string? Token { get; set; }
    public string? Kind { get; set; }
    public string? Sdp { get; set; }
    public string? Candidate { get; set; }
    public string? SdpMid { get; set; }
    public int? SdpMLineIndex { get; set; }
    public string? Address { get; set; }
    public int UdpPort { get; set; }
}

public sealed class WebRtcIceCandidate
{
    /// <summary>
    /// The null! initializer only silences nullable warnings. A new instance still holds null until
    /// Candidate is assigned.
    /// </summary>
    public string Candidate { get; set; } = null!;
    public string? SdpMid { get; set; }
    public int? SdpMLineIndex { get; set; }
}

public sealed class WebRtcSignalResponse
{
    public bool Ok { get; set; }
    public string? ErrorCode { get; set; }
    public string? ErrorMessage { get; set; }
    public string? Sdp { get; set; }
    public List<WebRtcIceCandidate>? Candidates { get; set; }

    public static WebRtcSignalResponse Success(string? sdp = null, List<WebRtcIceCandidate>? candidates = null)
    {
        return new WebRtcSignalResponse { Ok = true, Sdp = sdp, Candidates = candidates };
    }

    /// <summary>
    /// The Sdp and Candidates properties stay null on failure.
    /// </summary>
    public static WebRtcSignalResponse Fail(string code, string message)
    {
        return new WebRtcSignalResponse { Ok = false, ErrorCode = code, ErrorMessage = message };
    }
}
