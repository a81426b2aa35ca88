/*
 * Decides whether a stored boot version differs from the current one by comparing both as
 * System.Version values with missing build and revision parts filled with zero.
 */
namespace TalbeMex.Core;

public static class VmBootVersion
{
    public static bool NeedsUpdate(string? stored, string? current)
    {
        var target = (current ?? string.Empty).Trim();
        if (!TryNormalize(target, out var serverVersion) || serverVersion <= new Version(0, 0, 0, 0))
        {
            return false;
        }

        var client = (stored ?? string.Empty).Trim();
        if (client.Length == 0)
        {
            return true;
        }

        if (!TryNormalize(client, out var clientVersion))
        {
            // An unparseable stored value is compared to the current one as text, ignoring case.
            return !string.Equals(client, target, StringComparison.OrdinalIgnoreCase);
        }

        return clientVersion != serverVersion;
    }

    static bool TryNormalize(string text, out Version version)
    {
        version = new Version(0, 0);
        if (!Version.TryParse(text, out var parsed) || parsed is null)
        {
            return false;
        }

        version = new Version(
            Math.Max(parsed.Major, 0),
            Math.Max(parsed.Minor, 0),
            parsed.Build < 0 ? 0 : parsed.Build,
            parsed.Revision < 0 ? 0 : parsed.Revision);
        return true;
    }
}
