/*
 * Estimates boot and shutdown durations as three phases: before copy, copy and after copy. It then
 * turns a plan, the elapsed time and image-copy progress samples into a progress-bar percent and
 * the seconds remaining. Copy time comes from the image length and a fixed maximum transfer speed
 * shared equally among all machines booting or shutting down.
 */
namespace TalbeMex.Core;

public readonly record struct ImageTransferLoad(int Booting, int ShuttingDown)
{
    public static ImageTransferLoad None { get; } = new(0, 0);
}

public readonly record struct ActivityPlan(int BeforeCopySeconds, int CopySeconds, int AfterCopySeconds)
{
    /// <summary>
    /// Negative phases count as zero in the total.
    /// </summary>
    public int TotalSeconds => Math.Max(0, BeforeCopySeconds) + Math.Max(0, CopySeconds) + Math.Max(0, AfterCopySeconds);

    /// <summary>
    /// Only lengthens the plan, and all extra time goes into the copy phase. Plan (5, 60, 180)
    /// totals 245, so a server total of 400 gives a copy phase of 400 - 5 - 180 = 215.
    /// </summary>
    public ActivityPlan WithFarmTotal(int serverTotalSeconds)
    {
        if (serverTotalSeconds <= TotalSeconds)
        {
            return this;
        }

        var copy = serverTotalSeconds - Math.Max(0, BeforeCopySeconds) - Math.Max(0, AfterCopySeconds);
        if (copy < CopySeconds)
        {
            copy = CopySeconds;
        }

        return new ActivityPlan(BeforeCopySeconds, copy, AfterCopySeconds);
    }
}

public readonly record struct BarProgress(int Percent, int RemainingSeconds);

public static class VmMachineEstimate
{
    public const int CommandAckSeconds = 5;
    public const int WindowsRebootSeconds = 180;
    public const int UbuntuRebootSeconds = 180;
    public const int ShutdownRebootSeconds = 120;
    /// <summary>
    /// 1.1 GiB/s computed in decimal: 1.1 × 1,073,741,824 = 1,181,116,006.4, which rounds to
    /// 1,181,116,006 bytes per second.
    /// </summary>
    public static readonly long MaxSpeedBytesPerSecond =
        (long)Math.Round(1.1m * 1024 * 1024 * 1024, MidpointRounding.AwayFromZero);

    /// <summary>
    /// An operatingSystem value of 2 selects UbuntuRebootSeconds. For a 23,297,097,728-byte image
    /// with one transfer, the copy takes about 19.7 s, which rounds up to 1 minute, so the plan is
    /// (5, 60, 180) for 245 s.
    /// </summary>
    public static ActivityPlan BootPlan(long vhdxLength, int operatingSystem, int machinesBooting, int machinesShuttingDown)
    {
        var reboot = operatingSystem == 2 ? UbuntuRebootSeconds : WindowsRebootSeconds;
        return new ActivityPlan(
            CommandAckSeconds,
            TransferMinutes(vhdxLength, machinesBooting, machinesShuttingDown) * 60,
            reboot);
    }

    /// <summary>
    /// Acknowledgement, shutdown and optimize time all go before the copy, and nothing comes after
    /// it. The same image gives 5 + 120 + 60 = 185 s before the copy plus a 60 s copy.
    /// </summary>
    public static ActivityPlan ShutdownPlan(long vhdxLength, int machinesBooting, int machinesShuttingDown)
    {
        return new ActivityPlan(
            CommandAckSeconds + ShutdownRebootSeconds + (OptimizeMinutes(vhdxLength) * 60),
            TransferMinutes(vhdxLength, machinesBooting, machinesShuttingDown) * 60,
            0);
    }

    public static int BootingSeconds(long vhdxLength, int operatingSystem, int machinesBooting, int machinesShuttingDown)
    {
        return BootPlan(vhdxLength, operatingSystem, machinesBooting, machinesShuttingDown).TotalSeconds;
    }

    public static int ShuttingDownSeconds(long vhdxLength, int machinesBooting, int machinesShuttingDown)
    {
        return ShutdownPlan(vhdxLength, machinesBooting, machinesShuttingDown).TotalSeconds;
    }

    /// <summary>
    /// Without a positive copy percent, progress follows elapsed time but stops at the end of the
    /// before-copy phase (or the whole total when there is no copy phase). Once the copy reaches
    /// 100, the after-copy phase counts from copyFinishedAt, or from now if that is unknown. In
    /// between, progress is the before-copy phase plus a fraction of the copy phase. Example: plan
    /// (5, 60, 180) with 50% copied and no sample time gives used 35, so 14% with 210 s left.
    /// </summary>
    public static BarProgress Compose(
        ActivityPlan plan,
        DateTime startedAt,
        DateTime utcNow,
        int? copyPercent,
        DateTime? copySampleAt,
        int? previousCopyPercent,
        DateTime? previousCopySampleAt,
        DateTime? copyFinishedAt)
    {
        var total = plan.TotalSeconds;
        if (total <= 0)
        {
            return new BarProgress(0, 0);
        }

        var elapsed = Math.Max(0d, (utcNow - startedAt).TotalSeconds);
        double used;

        if (plan.CopySeconds <= 0 || copyPercent is null or <= 0)
        {
            var before = plan.CopySeconds <= 0 ? total : plan.BeforeCopySeconds;
            used = Math.Min(elapsed, before);
        }
        else if (copyPercent >= 100)
        {
            var finishedAt = copyPercent >= 100
                ? (copyFinishedAt ?? utcNow)
                : utcNow;
            var afterElapsed = Math.Min(
                Math.Max(0d, (utcNow - finishedAt).TotalSeconds),
                Math.Max(0, plan.AfterCopySeconds));
            used = plan.BeforeCopySeconds + plan.CopySeconds + afterElapsed;
        }
        else
        {
            var copyFraction = CopyFraction(
                copyPercent.Value,
                plan.CopySeconds,
                copySampleAt,
                previousCopyPercent,
                previousCopySampleAt,
                utcNow);
            used = plan.BeforeCopySeconds + (plan.CopySeconds * copyFraction);
        }

        if (used < 0)
        {
            used = 0;
        }

        if (used > total)
        {
            used = total;
        }

        // The percent is truncated, so 100 and zero remaining seconds occur only when used reaches
        // the total.
        var percent = used >= total ? 100 : (int)((used / total) * 100);
        if (percent < 0)
        {
            percent = 0;
        }

        var remaining = percent >= 100 ? 0 : (int)Math.Ceiling(total - used);
        return new BarProgress(percent, remaining);
    }

    public static string FormatRemaining(int remainingSeconds)
    {
        if (remainingSeconds <= 0)
        {
            return "...";
        }

        return FormatRemaining(TimeSpan.FromSeconds(remainingSeconds));
    }

    /// <summary>
    /// Under an hour the format is "1m 30s", under a day "1h 2m" (for 3725 s), and otherwise days,
    /// hours and minutes.
    /// </summary>
    public static string FormatRemaining(TimeSpan left)
    {
        try
        {
            if (left <= TimeSpan.Zero)
            {
                return "...";
            }

            if (left.TotalDays < 1.0 && left.Hours == 0)
            {
                return $"{left.Minutes}m {left.Seconds}s";
            }

            if (left.TotalDays < 1.0)
            {
                return $"{left.Hours}h {left.Minutes}m";
            }

            return $"{(int)Math.Floor(left.TotalDays)}d {left.Hours}h {left.Minutes}m";
        }
        catch (Exception)
        {
            return "...";
        }
    }

    /// <summary>
    /// The confirmed percent is capped at 99 so the copy phase never completes before a 100 report.
    /// With an earlier, lower sample taken at least 0.25 s before the latest one, the observed rate
    /// is extrapolated to now. For example, 40→50 over 10 s, with 4 s since the last sample, shows
    /// 54. If the samples are closer together, no extrapolation is done. Without a usable previous
    /// sample, at most one point is added at the nominal rate of 100/copySeconds per second.
    /// </summary>
    static double CopyFraction(
        int copyPercent,
        int copySeconds,
        DateTime? sampleAt,
        int? previousPercent,
        DateTime? previousSampleAt,
        DateTime utcNow)
    {
        var confirmed = Math.Clamp(copyPercent, 0, 99);

        if (sampleAt is null || copySeconds <= 0)
        {
            return confirmed / 100.0;
        }

        double displayPercent = confirmed;
        var usedPreviousSample = false;
        if (previousPercent.HasValue && previousSampleAt.HasValue)
        {
            var prev = previousPercent.Value;
            var prevAt = previousSampleAt.Value;
            if (prev < confirmed)
            {
                usedPreviousSample = true;
                var delta = (sampleAt.Value - prevAt).TotalSeconds;
                if (delta >= 0.25)
                {
                    var predicted = ((confirmed - prev) / delta
                        * Math.Max(0, (utcNow - sampleAt.Value).TotalSeconds));
                    displayPercent = confirmed + Math.Max(0, predicted);
                }
            }
        }

        if (!usedPreviousSample)
        {
            var predicted = (100.0 / copySeconds
                * Math.Max(0, (utcNow - sampleAt.Value).TotalSeconds));
            displayPercent = confirmed + Math.Min(1.0, Math.Max(0, predicted));
        }

        if (displayPercent > 99)
        {
            displayPercent = 99;
        }

        if (displayPercent < confirmed)
        {
            displayPercent = confirmed;
        }

        return displayPercent / 100.0;
    }

    /// <summary>
    /// Whole minutes, rounded up using decimal division. A positive length always gives at least 1
    /// minute.
    /// </summary>
    static int TransferMinutes(long vhdxLength, int machinesBooting, int machinesShuttingDown)
    {
        var speed = TransferSpeed(machinesBooting, machinesShuttingDown);
        if (speed <= 0 || vhdxLength <= 0)
        {
            return 0;
        }

        return (int)Math.Ceiling((decimal)vhdxLength / speed / 60.0m);
    }

    /// <summary>
    /// Assumes 6 GiB per second and rounds up to whole minutes.
    /// </summary>
    static int OptimizeMinutes(long vhdxLength)
    {
        if (vhdxLength <= 0)
        {
            return 0;
        }

        return (int)Math.Ceiling((decimal)vhdxLength / 6.0m / 1024.0m / 1024.0m / 1024.0m / 60.0m);
    }

    /// <summary>
    /// Zero or one active transfer gets the full speed. Otherwise the speed is split by integer
    /// division: three transfers get 393,705,335 bytes per second each.
    /// </summary>
    static long TransferSpeed(int machinesBooting, int machinesShuttingDown)
    {
        var activeTransfers = Math.Max(0, machinesBooting) + Math.Max(0, machinesShuttingDown);
        if (activeTransfers <= 1)
        {
            return MaxSpeedBytesPerSecond;
        }

        return MaxSpeedBytesPerSecond / activeTransfers;
    }
}
