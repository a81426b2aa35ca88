namespace SollaTro.WebRtc;

/// <summary>
/// Decodes one H.264 Annex-B access unit to a BGRA frame; null when no frame came out of it.
/// </summary>
public interface IWindowsH264Decoder
{
    byte[]? Decode(byte[] annexB, out int width, out int height);
}
