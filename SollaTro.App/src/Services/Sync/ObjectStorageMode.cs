using SollaTro.Core.Constants;

namespace SollaTro.App.Services.Sync;

/// <summary>App-wide object-storage profile. It defaults to Cloudflare R2.</summary>
public sealed class ObjectStorageMode
{
    public bool UseCloudflare { get; private set; } = true;

    /// <summary>Applies the settings value. Returns true when the profile changed.</summary>
    public bool Apply(string? value)
    {
        // Only "AWS", ignoring case and surrounding spaces, turns Cloudflare off; null, empty or
        // any other text selects Cloudflare.
        var next = !string.Equals(value?.Trim(), "AWS", StringComparison.OrdinalIgnoreCase);
        if (next == UseCloudflare) return false;
        UseCloudflare = next;
        return true;
    }
}
