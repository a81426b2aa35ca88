namespace TalbeMex.Core;

/// <summary>Server presentation cap for <c>outputReadyUntil</c> on job-list UTC ticks vs CF rerender dashboard.</summary>
public static class OutputReadyUntil
{
    /// <summary>Fallback hours when no <c>UserExtraServices.DurationOutputHours</c> row exists.</summary>
    public const int DefaultDurationHours = 48;

    /// <summary>Running machine: <c>now + hours</c> (cap reset). Otherwise <c>latest + hours</c>, raised only by stored <c>requestExpired</c> extension if later.</summary>
    public static DateTimeOffset? Resolve(
        bool machineRunning,
        DateTimeOffset? latestMachineActivityUtc,
        int? durationHours,
        DateTimeOffset? storedRequestExpiryUtc,
        DateTimeOffset utcNow)
    {
        // A null, zero or negative duration falls back to 48 hours.
        var hours = durationHours is > 0 ? durationHours.Value : DefaultDurationHours;

        if (machineRunning)
            return utcNow.AddHours(hours);

        // A stopped machine with no activity time has no window at all, even when a stored
        // extension exists.
        if (latestMachineActivityUtc is not { } latest)
            return null;

        var defaultReady = latest.AddHours(hours);
        // The extension can only lengthen the window. E.g. latest activity at 10:00 plus 48h gives
        // 10:00 two days later, so an earlier requestExpired is ignored.
        if (storedRequestExpiryUtc is { } request && request > defaultReady)
            return request;

        return defaultReady;
    }
}
