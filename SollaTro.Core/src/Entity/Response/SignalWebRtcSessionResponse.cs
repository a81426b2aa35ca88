/*
 * WebRTC signaling reply. Data carries an Ok flag, an SDP string and an array of candidates, each
 * holding candidate text, a mid and an optional line index.
 */
namespace SollaTro.Core.Entity.Response
{
    public class SignalWebRtcSessionResponse : BaseResponse
    {
        public WebRtcSignalEntity Data { get; set; }
    }

    public class WebRtcSignalEntity
    {
        public bool Ok { get; set; }

        public string Sdp { get; set; }

        public WebRtcCandidateEntity[] Candidates { get; set; }
    }

    public class WebRtcCandidateEntity
    {
        public string Candidate { get; set; }

        public string SdpMid { get; set; }

        /// <summary>
        /// Nullable, so a candidate may omit its m-line index.
        /// </summary>
        public int? SdpMLineIndex { get; set; }
    }
}
