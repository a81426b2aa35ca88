namespace SollaTro.Core.Entity.Requests;

/// <summary>
/// Sends one WebRTC signal (an offer or a candidate) for a session opened by
/// CreateWebRtcSessionRequest.
/// </summary>
public class SignalWebRtcSessionRequest : BaseRequest
{
    public long MachineId { get; set; }
    public Guid SessionId { get; set; }
    public string? Token { get; set; }
    public string? Kind { get; set; }
    public string? Sdp { get; set; }
    public string? Candidate { get; set; }
    public string? SdpMid { get; set; }
    public int? SdpMLineIndex { get; set; }
}
