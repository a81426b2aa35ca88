namespace SollaTro.Core.Helper.Unit;

/// <summary>
/// Formats bytes per second, e.g. "1.5 MB/s".
/// </summary>
public static class ConvertSpeedToHumanReadable
{
    public static string Convert(long bytesPerSecond)
    {
        return ConvertByteToHumanReadable.Convert(bytesPerSecond) + "/s";
    }
}
