/*
 * Response returning a WebRTC session: a session Guid, machine id, address, UDP port and token,
 * wrapped in BaseResponse's status fields.
 */
using System;

namespace SollaTro.Core.Entity.Response
{
    public class CreateWebRtcSessionResponse : BaseResponse
    {
        public WebRtcSessionEntity Data { get; set; }
    }

    public class WebRtcSessionEntity
    {
        public Guid SessionId { get; set; }

        public int MachineId { get; set; }

        public string Address { get; set; }

        public int UdpPort { get; set; }

        public string Token { get; set; }
    }
}
