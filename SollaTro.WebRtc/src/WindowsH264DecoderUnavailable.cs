// Stand-in for WindowsH264Decoder.cs, which is left out of the build: it needs
// Vortice.MediaFoundation, which is not served. Without it no platform has an H.264 decoder, so
// WebRtcSessionHost raises IceFailed and the desktop falls back to RDP.
namespace SollaTro.WebRtc;

public static class WindowsH264Decoder
{
    public static bool TryCreate(out IWindowsH264Decoder? decoder)
    {
        decoder = null;
        return false;
    }
}
