using System.Collections.Generic;

namespace TalbeMex.Core;

/// <summary>
/// The two ways a server's machine time is sold.
/// PAY-AS-YOU-GO is a running meter. FIXED RENTAL is a block paid up front - 1
/// hour, 3 hours, 6 hours, 1 day, a week, a month - the block carries a fresh session and
/// can be extended before it ends. A server has one mode at a time.
/// </summary>
public static class FixedRentalPlan
{
    /// <summary>
    /// A PAID block booked in advance that has not opened yet - it carries no
    /// session, it simply claims the date so nothing else can be booked over it.
    /// </summary>
    public static bool HasPending(Machine machine)
    {
        ArgumentNullException.ThrowIfNull(machine);
        // MarkOpened sets the start and zeroes the units, so an opened block never counts as
        // pending.
        return machine.FixedRental && machine.PendingRentalUnits > 0 && machine.FixedRentalStartTime is null;
    }

    /// <summary>True when the machine is fixed rental AND its booked window is the
    /// very session we are looking at (boot is inside [start, end)).
    /// </summary>
    public static bool CoversSession(Machine machine)
    {
        ArgumentNullException.ThrowIfNull(machine);
        // A session without a real boot instant can never be covered.
        if (!machine.FixedRental || machine.FixedRentalStartTime is null || machine.FixedRentalEndTime is null
            || !Machine.HasUsageInstant(machine.StartTime))
        {
            return false;
        }

        // Half-open window: a boot exactly at the block's end belongs to whatever follows, not to
        // this block.
        return machine.StartTime >= machine.FixedRentalStartTime.Value
            && machine.StartTime < machine.FixedRentalEndTime.Value;
    }

    /// <summary>
    /// End of a block <paramref name="units"/> long, counted from when the machine
    /// boots. Calendar months use .NET DateTimeOffset.AddMonths semantics instead
    /// of borrowing each month's exact length from TimeSpan.
    /// </summary>
    public static DateTimeOffset EndFrom(DateTimeOffset start, BillingPeriod period, int units)
    {
        // Zero or negative units count as one block. For example, Week with 3 units is start plus
        // 21 days. AddMonths clamps to the month's last day, so Jan 31 plus one month is Feb 28 or
        // 29.
        var n = Math.Max(1, units);
        return period switch
        {
            BillingPeriod.Hour => start.AddHours(n),
            BillingPeriod.ThreeHour => start.AddHours(3 * n),
            BillingPeriod.SixHour => start.AddHours(6 * n),
            BillingPeriod.Day => start.AddDays(n),
            BillingPeriod.Week => start.AddDays(7 * n),
            BillingPeriod.Month => start.AddMonths(n),
            _ => start.AddHours(n)
        };
    }

    /// <summary>Flat price of one block; if the package never set the exact tier, fall
    /// back to the hourly price - still a block charge, never an hourly meter.
    /// </summary>
    public static decimal BlockPrice(GpuPackage? package, BillingPeriod period)
    {
        // With no package, the price is zero.
        if (package is null)
        {
            return 0m;
        }

        // Only Hour and Month have a fallback (Pricing and PricingMonth). The other tiers return
        // their own field as it stands, even when it is zero.
        return period switch
        {
            BillingPeriod.Hour => package.PriceHour > 0 ? package.PriceHour : package.Pricing,
            BillingPeriod.ThreeHour => package.PriceThreeHour,
            BillingPeriod.SixHour => package.PriceSixHour,
            BillingPeriod.Day => package.PriceDay,
            BillingPeriod.Week => package.PriceWeek,
            BillingPeriod.Month => package.PriceMonth > 0 ? package.PriceMonth : package.PricingMonth,
            _ => package.PriceHour > 0 ? package.PriceHour : package.Pricing
        };
    }

    /// <summary>What a "book N blocks" order costs.</summary>
    public static decimal Charge(GpuPackage? package, BillingPeriod period, int units)
        => decimal.Round(BlockPrice(package, period) * Math.Max(1, units), 4, MidpointRounding.AwayFromZero);

    /// <summary>Stamps the machine as running a freshly opened block.</summary>
    public static void MarkOpened(Machine machine, DateTimeOffset start, DateTimeOffset end)
    {
        // PaygUsage.ShouldClose skips machines marked Billed, so no meter closes on top of this
        // block. Zeroing the units turns HasPending off.
        ArgumentNullException.ThrowIfNull(machine);
        machine.FixedRental = true;
        machine.FixedRentalStartTime = start;
        machine.FixedRentalEndTime = end;
        machine.PendingRentalUnits = 0;
        machine.Billed = true;
    }

    /// <summary>
    /// When the server really boots, a block booked for another moment is slid to
    /// start at that moment: "I booked tomorrow, the GPU was free now" must not
    /// cost a dollar for a day that never existed.
    ///
    /// The length is kept (a week booked is still a week, ending a week from now).
    /// A block whose start is already within two minutes of the session start is
    /// left as it is.
    /// </summary>
    public static bool AlignToSession(Machine machine, DateTimeOffset sessionStart)
    {
        ArgumentNullException.ThrowIfNull(machine);
        if (!machine.FixedRental || machine.FixedRentalStartTime is not { } oldStart
            || machine.FixedRentalEndTime is not { } oldEnd || !Machine.HasUsageInstant(sessionStart))
        {
            return false;
        }

        // For example, a block booked 10:00-11:00 with a session at 09:30 becomes 09:30-10:30.
        var length = oldEnd - oldStart;
        // Duration() makes the two-minute tolerance apply both before and after the session start.
        // A non-positive length is left as it is. The method returns true only when it moved the
        // block.
        if (length <= TimeSpan.Zero || (oldStart - sessionStart).Duration() <= TimeSpan.FromMinutes(2))
        {
            return false;
        }

        machine.FixedRentalStartTime = sessionStart;
        machine.FixedRentalEndTime = sessionStart + length;
        return true;
    }
}

/// <summary>
/// When a pay-as-you-go meter should be closed, and what it charged.
/// </summary>
public static class PaygUsage
{
    /// <summary>A running meter that should be closed: someone's, unbilled, not
    /// covered by a live block, and with unbilled time behind it - measured from
    /// the start of the unbilled time, see <see cref="UnbilledStart"/>.</summary>
    public static bool ShouldClose(Machine machine, DateTimeOffset at)
    {
        ArgumentNullException.ThrowIfNull(machine);
        // Stopped, already billed or ownerless machines have no meter to close.
        if (machine.Status != MachineStatus.Running || machine.Billed || string.IsNullOrWhiteSpace(machine.UserId))
        {
            return false;
        }

        // A block still covering this session is being paid for in full - never a
        // meter on top of it.
        if (machine.FixedRental && machine.FixedRentalEndTime is { } rentalEnd && rentalEnd > at
            && FixedRentalPlan.CoversSession(machine))
        {
            return false;
        }

        // The pattern `is var` always matches; it only names the value. A zero-length interval
        // (from equal to at) is not closed.
        return UnbilledStart(machine, at) is var from && Machine.HasUsageInstant(from) && from < at;
    }

    /// <summary>Where the next charge should begin counting: the boot, or the end of
    /// a fixed rental block that ended after it.</summary>
    public static DateTimeOffset UnbilledStart(Machine machine, DateTimeOffset at)
    {
        ArgumentNullException.ThrowIfNull(machine);
        // A machine can outlive its block, so its boot may predate the moment the
        // block ended. Unbilled time starts when that block ended.
        var from = machine.StartTime;
        // The block end replaces the boot only when it falls between the boot and `at`. For
        // example, boot 08:00, block end 10:00, at 12:00 gives from 10:00.
        if (machine.FixedRentalEndTime is { } blockEnd && blockEnd > from && blockEnd < at)
        {
            from = blockEnd;
        }

        return from;
    }

    /// <summary>Per-hour rate of a package.</summary>
    public static decimal HourlyPrice(GpuPackage? package)
        => package is null ? 0 : (package.PriceHour != 0 ? package.PriceHour : package.Pricing);

    /// <summary>
    /// Whether a machine counts toward the budget screen's spending: not deleted,
    /// not a fixed rental, and running or still on its way up.
    /// </summary>
    public static bool CountsTowardSpending(Machine machine)
    {
        ArgumentNullException.ThrowIfNull(machine);
        var status = machine.Status;
        // Fixed rentals are paid up front, so they never add to the running estimate.
        return !machine.Deleted && !machine.FixedRental
            && status is MachineStatus.Running or MachineStatus.Deploying or MachineStatus.Starting;
    }

    /// <summary>The budget screen's estimate for one live machine: the rate it boots
    /// at for the time it has actually run.
    ///
    /// A start still in the future counts the minimum boot charge.
    /// </summary>
    public static decimal ScreenEstimate(decimal priceHour, DateTimeOffset start, DateTimeOffset at, decimal minimumBoot)
    {
        if (!Machine.HasUsageInstant(start))
        {
            return 0m;
        }

        // Only a future start gets the minimum. A short running session is charged pure elapsed
        // time.
        if (start > at)
        {
            return minimumBoot > 0 ? minimumBoot : 0m;
        }

        // Math.Round defaults to round-half-to-even. For example, 1.5 h at 2.00 gives 3.00.
        return Math.Round((decimal)(at - start).TotalHours * priceHour, 2);
    }

    /// <summary>
    /// What the customer's other live pay-as-you-go machines come to on the budget
    /// screen.
    ///
    /// <paramref name="excludeMachineId"/> is whichever machine is on screen: its own
    /// rate belongs to the per-package deltas, not the blanket reserve.
    /// </summary>
    public static decimal SumScreenSpending(
        IEnumerable<Machine> machines, string userId, int excludeMachineId, DateTimeOffset at,
        Func<Machine, (decimal Pricing, decimal MinimumBoot)> priceOf)
    {
        ArgumentNullException.ThrowIfNull(machines);
        ArgumentNullException.ThrowIfNull(priceOf);

        var spending = 0m;
        foreach (var machine in machines)
        {
            // Owner match is ordinal, so case differences count as different users.
            if (machine.Id == excludeMachineId || !string.Equals(machine.UserId, userId, StringComparison.Ordinal)
                || !CountsTowardSpending(machine))
            {
                continue;
            }

            var (pricing, minimumBoot) = priceOf(machine);
            spending += ScreenEstimate(pricing, machine.StartTime, at, minimumBoot);
        }

        return spending;
    }

    /// <summary>Whether the balance, after what the customer's other meters are on
    /// the ledger for, can still hold the plan's charge.</summary>
    public static bool CoversPlan(decimal balance, decimal extra, decimal paygSpending, decimal planCharge)
    {
        // A plan with no charge passes even on a negative balance.
        if (planCharge <= 0m)
        {
            return true;
        }

        // The other meters' spending draws extra first, then the balance; what is
        // left of the balance must cover the plan.
        var balanceLeft = balance < 0 ? 0 : balance;
        var extraLeft = extra < 0 ? 0 : extra;
        var spending = paygSpending < 0 ? 0 : paygSpending;
        var fromExtra = Math.Min(extraLeft, spending);
        var fromBalance = spending - fromExtra;
        // Spending beyond both funds fails, whatever the plan costs.
        return fromBalance <= balanceLeft && balanceLeft - fromBalance >= planCharge;
    }

    /// <summary>What closing a meter charges: its elapsed boot seconds at the package rate,
    /// booked at whole seconds, with the package's minimum_boot as the floor any
    /// real session owes.</summary>
    public static decimal Charge(GpuPackage? package, DateTimeOffset start, DateTimeOffset end, decimal? minimumBoot)
    {
        // The cast truncates to whole seconds, and a reversed interval gives zero. Neither is
        // charged, not even the floor.
        var seconds = (long)Math.Max(0, (end - start).TotalSeconds);
        if (seconds <= 0 || package is null)
        {
            return 0;
        }

        // The rate comes from Pricing, not PriceHour. For example, 90 s at 2.00 gives 0.05.
        var charge = package.Pricing * (decimal)(seconds / 3600d);
        // An explicit minimumBoot replaces the package's, so passing 0 disables the floor.
        var floor = minimumBoot ?? package.MinimumBoot;
        if (floor > 0 && charge < floor)
        {
            charge = floor;
        }

        return decimal.Round(charge, 4, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Takes <paramref name="amount"/> out of the balance/extra pair at the same time:
    /// extra first, then the balance. Never takes more than the pair holds.
    /// </summary>
    public static WalletTake TakeFunds(decimal amount, decimal balance, decimal extra)
    {
        if (balance < 0)
        {
            balance = 0;
        }

        if (extra < 0)
        {
            extra = 0;
        }

        if (amount <= 0)
        {
            return new WalletTake(0, balance, extra);
        }

        // For example, amount 10, balance 6, extra 3: 9 is charged and both end at 0. Amount 4
        // takes 3 from extra and 1 from balance, leaving balance 5.
        var funds = balance + extra;
        var charged = Math.Min(amount, funds);
        var fromExtra = Math.Min(extra, charged);
        extra -= fromExtra;
        balance -= charged - fromExtra;
        return new WalletTake(charged, balance, extra);
    }

    /// <summary>
    /// When the customer's combined funds run dry.
    ///
    /// A charge is a rate over a period: an account drains in steps. Starting from
    /// the earliest session, each session joins the drain at its own start, and
    /// the rates of all sessions begun so far apply until the funds are spent.
    /// The result is never later than <paramref name="now"/>.
    /// </summary>
    public static DateTimeOffset CoverageEnd(
        IReadOnlyList<(DateTimeOffset Since, decimal Rate)> sessions, decimal funds, DateTimeOffset now)
    {
        // Sessions with no positive rate, no real start, or a start at or after now do not drain
        // the funds.
        var ordered = sessions.Where(session => session.Rate > 0 && Machine.HasUsageInstant(session.Since)
            && session.Since < now)
            .OrderBy(session => session.Since)
            .ToArray();
        // With nothing draining or nothing to spend, the funds count as dry at now.
        if (ordered.Length == 0 || funds <= 0)
        {
            return now;
        }

        var spent = 0m;
        var point = ordered[0].Since;
        for (var index = 0; index < ordered.Length; index++)
        {
            // Each segment runs from its session's start to the next session's start, or to now
            // for the last one.
            var next = index + 1 < ordered.Length ? ordered[index + 1].Since : now;
            if (next < point)
            {
                next = point;
            }

            var rate = 0m;
            // The rate is the sum of every session started so far.
            for (var live = 0; live <= index; live++)
            {
                rate += ordered[live].Rate;
            }

            if (rate <= 0)
            {
                point = next;
                continue;
            }

            var segment = rate * (decimal)(next - point).TotalHours;
            if (spent + segment >= funds)
            {
                // For example, funds 6, rate 2 from 08:00 and rate 4 from 09:00, now 12:00. 08-09
                // spends 2. The remaining 4 at a combined rate of 6 lasts 40 minutes, so the
                // result is 09:40.
                var ticks = Math.Round((funds - spent) / rate * TimeSpan.TicksPerHour, MidpointRounding.AwayFromZero);
                var end = point.AddTicks(Math.Max(0L, (long)ticks));
                return end > now ? now : end;
            }

            spent += segment;
            point = next;
        }

        // Funds outlast every session up to now.
        return now;
    }
}

/// <summary>What one take out of the customer's combined funds came to.</summary>
public readonly record struct WalletTake(decimal Charged, decimal Balance, decimal ExtraBalance);
