namespace TalbeMex.Core;

/// <summary>Lifecycle rules for paid-user S3 output cleanup (farm app client-triggered purge).</summary>
public static class OutputS3CleanRules
{
    /// <summary>Machine statuses that block purge while a machine is still running.</summary>
    public static readonly int[] RunningStatuses = [2, 10, 11, 12, 32773];

    /// <param name="region">Region code; empty and <c>VN</c> are never eligible.</param>
    /// <param name="isPrime">Whitelisted Prime subscriber — never auto-clean.</param>
    /// <param name="usedStorageY">Farm app Google Drive CDVH used bytes (includes <c>…/raw</c>).</param>
    /// <param name="requestExpiredUtc">Download extension stored on the profile; purge waits until it has passed, and never happens without one.</param>
    /// <param name="outputCleaned">Stamped <c>TOP (1) OutputCleaned</c> from <c>POST …/clean</c>.</param>
    /// <param name="machineRunning">Active machine in <see cref="RunningStatuses"/>.</param>
    /// <param name="hasMachine">User has a non-deleted machine row.</param>
    /// <param name="latestMachineActivityUtc">Newest <c>Machine.LatestActivityUtc</c> when <paramref name="hasMachine"/>; null means no timer yet.</param>
    /// <param name="durationHours">
    /// When <paramref name="hasMachine"/>: countdown from latest activity. Ignored when there is no machine row.
    /// </param>
    public static bool IsDue(
        string region,
        bool isPrime,
        long usedStorageY,
        DateTimeOffset? requestExpiredUtc,
        bool outputCleaned,
        bool machineRunning,
        bool hasMachine,
        DateTimeOffset? latestMachineActivityUtc,
        int? durationHours,
        DateTimeOffset utcNow)
    {
        // The region match ignores case, so "vn" is excluded as well.
        if (string.IsNullOrWhiteSpace(region)
            || region.Equals("VN", StringComparison.OrdinalIgnoreCase))
            return false;
        if (isPrime || usedStorageY <= 0 || outputCleaned || machineRunning)
            return false;
        // Purge needs a stored deadline that is strictly past; a deadline equal to now still
        // blocks it.
        if (requestExpiredUtc is not { } requestDeadline || utcNow <= requestDeadline)
            return false;
        // With no machine row, a passed deadline alone is enough and the duration is ignored.
        if (hasMachine is false)
            return true;

        // A machine with no activity timestamp is never due.
        if (latestMachineActivityUtc is not { } latest)
            return false;
        // This 48-hour literal matches OutputReadyUntil.DefaultDurationHours; change both together
        // or the cleanup timing and the displayed window diverge.
        var hours = durationHours is > 0 ? durationHours.Value : 48;
        // The check is inclusive: exactly the configured hours since the latest activity already
        // counts as due.
        return utcNow - latest >= TimeSpan.FromHours(hours);
    }
}
