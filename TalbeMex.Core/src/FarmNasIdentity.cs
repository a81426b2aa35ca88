using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace TalbeMex.Core;

/// <summary>SMB credentials for DorvoNex NAS farm machines (matched across center and VGPU when one shared volume is mounted).</summary>
public static class FarmNasIdentity
{
    /// <summary>Default when <c>FarmNas:ShareKey</c> is empty in config.</summary>
    public const string DefaultShareKey = "<SHARE_KEY_PLACEHOLDER>";

    public const int MaxSamNameLength = 20;

    /// <summary>
    /// The first character may not be '-', and the total length is 1 to 20 characters.
    /// </summary>
    private static readonly Regex AllowedSam = new(@"^[a-zA-Z0-9._][a-zA-Z0-9._-]{0,19}$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    public static string ResolveShareKey(string? configured)
    {
        // A configured key is trimmed before use. An empty or whitespace-only setting falls back
        // to DefaultShareKey.
        if (!string.IsNullOrWhiteSpace(configured)) return configured.Trim();
        return DefaultShareKey;
    }

    /// <summary>
    /// SAM-safe local account on both farm PCs. Uses <c>u{AppUser.Id}</c> when <see cref="AppUser.UserName"/>
    /// is not a valid Windows local account name (e.g. email addresses).
    /// </summary>
    public static string LocalUserName(string? userName, int userCode)
    {
        var name = (userName ?? string.Empty).Trim();
        if (AllowedSam.IsMatch(name) && name.Length <= MaxSamNameLength)
            return name;

        // Example: userCode 1234 gives "u1234". The cut to 20 characters only matters for very
        // long codes.
        var fallback = "u" + Math.Abs(userCode);
        return fallback.Length <= MaxSamNameLength ? fallback : fallback[..MaxSamNameLength];
    }

    /// <summary>
    /// Windows complexity-compliant password derived from share key + local user name.
    /// Identical inputs yield identical NT hashes on center and VGPU.
    /// </summary>
    public static string DerivePassword(string shareKey, string localUserName)
    {
        // Both inputs must be non-blank, because a blank key or name would make every machine
        // derive the same predictable secret.
        ArgumentException.ThrowIfNullOrWhiteSpace(shareKey);
        ArgumentException.ThrowIfNullOrWhiteSpace(localUserName);
        var key = Encoding.UTF8.GetBytes(shareKey);
        // The fixed prefix and the '|' separator are part of the HMAC message. Changing either
        // changes every derived password on both center and VGPU.
        var message = Encoding.UTF8.GetBytes("talbemex-nas-share|" + localUserName);
        // '+' and '/' become 'x' and 'y', and padding is dropped. A 32-byte HMAC gives 43 Base64
        // characters, which are cut to 20, so the final password is 24 characters.
        var raw = Convert.ToBase64String(HMACSHA256.HashData(key, message))
            .Replace("+", "x", StringComparison.Ordinal)
            .Replace("/", "y", StringComparison.Ordinal)
            .TrimEnd('=');
        // Leading "Na1!" guarantees upper, lower, digit, and symbol classes for typical password policies.
        return "Na1!" + (raw.Length >= MaxSamNameLength ? raw[..MaxSamNameLength] : raw.PadRight(MaxSamNameLength, 'A'));
    }
}
