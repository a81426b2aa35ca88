namespace TalbeMex.Core;

/// <summary>Per-user image cap for jobs, grid cells, and clipboard copies.</summary>
public static class ImageThresholdLimit
{
    /// <summary>Users without a configured storage plan can still run 50 images.</summary>
    public const int DefaultWhenUnset = 50;

    /// <summary>Pick the stored cap when present, else extra-service cap, else <see cref="DefaultWhenUnset"/>.</summary>
    public static int Resolve(int? stored, int extraServiceCap) =>
        stored is > 0 ? stored.Value
        : extraServiceCap > 0 ? extraServiceCap
        : DefaultWhenUnset;

    /// <summary>
    /// Hitting the threshold exactly counts as reached.
    /// </summary>
    public static bool IsReached(int imageCount, int threshold) =>
        imageCount >= threshold;

    public static bool WouldExceed(int ownedOnScreen, int profileTotal, int copies, int threshold)
    {
        // A zero or negative threshold disables the check, and zero or negative copies can never
        // exceed.
        if (threshold <= 0 || copies <= 0) return false;
        // The larger of the on-screen and profile counts is used, floored at 0. E.g. counts of 40
        // and 45 plus 6 copies at threshold 50 gives 51, which exceeds.
        var owned = Math.Max(0, Math.Max(ownedOnScreen, profileTotal));
        return owned + copies > threshold;
    }
}
