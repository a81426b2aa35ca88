namespace TalbeMex.Core;

/// <summary>
/// MAC addresses as text: "AA:BB:CC:DD:EE:FF", "aa-bb-cc-dd-ee-ff" and "aabb.ccdd.eeff" are one
/// address.
/// </summary>
public static class MacAddressText
{
    /// <summary>
    /// Twelve upper-case hex digits, or an empty string when the text is blank or not a MAC.
    /// </summary>
    public static string Normalize(string? mac)
    {
        if (string.IsNullOrWhiteSpace(mac)) return string.Empty;
        var hex = new string(mac.Where(c => c is not (':' or '-' or '.') && !char.IsWhiteSpace(c)).ToArray());
        return hex.Length == 12 && hex.All(char.IsAsciiHexDigit) ? hex.ToUpperInvariant() : string.Empty;
    }

    /// <summary>
    /// True when both are valid MACs naming the same address; a blank or malformed side never
    /// matches.
    /// </summary>
    public static bool Equals(string mac, string? other)
    {
        var left = Normalize(mac);
        return left.Length > 0 && string.Equals(left, Normalize(other), StringComparison.Ordinal);
    }
}
