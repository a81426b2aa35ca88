namespace TalbeMex.Core;

public static class WebRtcMediaPorts
{
    public const int DefaultUdpPort = 47998;

    /// <summary>Returns the even side of the 2-port pair.</summary>
    public static int Normalize(int udpPort)
    {
        // Out-of-range ports fall back to 47998; odd ports drop by one, e.g. 48001 becomes 48000.
        var value = udpPort > 0 && udpPort <= 65535 ? udpPort : DefaultUdpPort;
        if ((value & 1) != 0)
        {
            value--;
        }

        return value <= 0 ? DefaultUdpPort : value;
    }
}
