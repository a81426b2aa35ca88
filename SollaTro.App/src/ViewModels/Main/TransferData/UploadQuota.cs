namespace SollaTro.App.ViewModels.Main.TransferData;

/// <summary>
/// Exact-byte quota policy. It is intentionally UI-free so VM and tests share
/// the same boundary when deciding whether backend can see an incomplete file.
/// </summary>
internal static class UploadQuota
{
    /// <summary>
    /// Negative inputs count as zero. The final test subtracts instead of adding so used + incoming
    /// + in-flight cannot overflow long.
    /// </summary>
    public static bool Exceeds(long usedBytes, long incomingBytes, long inFlightBytes,
        long thresholdBytes)
    {
        if (incomingBytes < 0) incomingBytes = 0;
        if (usedBytes < 0) usedBytes = 0;
        if (inFlightBytes < 0) inFlightBytes = 0;
        if (thresholdBytes <= 0) return incomingBytes > 0;
        if (incomingBytes > thresholdBytes || usedBytes >= thresholdBytes ||
            inFlightBytes > thresholdBytes) return true;
        // Example: threshold 100, incoming 30, in-flight 20 leaves room for 50 used bytes; 51
        // exceeds, 50 does not.
        return usedBytes > thresholdBytes - incomingBytes - inFlightBytes;
    }
}
