/*
 * Checks the storage policy rules that turn a recharge amount into a quota, and the coalescing
 * rules for file sync jobs. Match picks the tier for an amount, and Quota fills the values a row
 * leaves at zero or unset from StoragePolicyTiers.Poster. ForRecharge does not lower an existing
 * policy. SyncJobCoalesce decides whether a new request reuses an active job, waits or creates
 * one, and which jobs a kept job supersedes.
 */
using TalbeMex.Core;

namespace SollaTro.Tests.Lib;

public class StorageAndSyncTests
{
    private const long GiB = 1024L * 1024 * 1024;

    [Fact]
    public void QuotaComesFromThePaidTierWithPosterValuesForWhatItLeavesUnset()
    {
        // The tiers start at recharge minimums of 0, 50 and 200. The middle tier sets a threshold
        // but leaves MaxStorage at 0.
        var rows = new[]
        {
            new StoragePolicy { Id = 1, RechargeMin = 0, MaxStorage = 10 * GiB },
            new StoragePolicy { Id = 2, RechargeMin = 50, ImageThreshold = 4, MaxStorage = 0 },
            new StoragePolicy { Id = 3, RechargeMin = 200, ImageThreshold = 9, MaxStorage = 500 * GiB, MaxStorageY = 100 * GiB },
        };

        // 75 falls in the tier that starts at 50. Its zero MaxStorage and unset MaxStorageY come
        // from the poster row for 50, while its own threshold of 4 stays.
        var tier = StoragePolicyRules.Match(rows, 75m)!;
        var grant = StoragePolicyRules.Quota(tier);

        var poster = StoragePolicyTiers.Poster.Single(p => p.RechargeMin == 50);
        Assert.Equal(2, tier.Id);
        Assert.Equal(new StorageQuotaGrant(4, poster.MaxStorage, poster.MaxStorageY!.Value), grant);
        Assert.Equal(new StorageQuotaGrant(9, 500 * GiB, 100 * GiB), StoragePolicyRules.Quota(rows[2]));
        // Below every minimum the entry tier still applies.
        Assert.Equal(1, StoragePolicyRules.Match(rows, -5m)!.Id);
        // A tier without a poster row and without values grants nothing.
        Assert.Equal(default, StoragePolicyRules.Quota(new StoragePolicy { RechargeMin = 77 }));
    }

    [Fact]
    public void RechargeOnlyEverRaisesTheQuota()
    {
        var policy = new StoragePolicy { UserLevel = 2, ImageThreshold = 5, MaxStorage = 100 * GiB, MaxStorageY = 10 * GiB, IsPrime = true };

        // The recharge offers level 1, threshold 3 and 50 GiB, all below the prime policy's 2, 5
        // and 100 GiB, so the result keeps the policy's values.
        var up = StoragePolicyRules.ForRecharge(policy, 1, 3, 50 * GiB, 20 * GiB);

        Assert.Equal((2, 5, 100 * GiB), (up.Level, up.ImageThreshold, up.MaxStorageZ));
        Assert.Null(up.MaxStorageY);
        Assert.True(up.WritePrimeClassify);
    }

    /// <summary>
    /// Only the id, the status and the Param1 path matter to the coalescing rules.
    /// </summary>
    private static FileSyncJob Job(int id, SyncJobStatus status, string param1) =>
        new() { Id = id, Status = status, Param1 = param1 };

    [Fact]
    public void OutputSyncWidensTheWaitingJobToTheCommonFolder()
    {
        var active = new[] { Job(2, SyncJobStatus.Processing, @"\out"), Job(3, SyncJobStatus.Awaiting, @"\out\a\x") };

        // The request path uses forward slashes and ends in a slash. The waiting job 3 at \out\a\x
        // is reused and widened to the common folder \out\a, even though the processing job at
        // \out also covers the path.
        var decision = SyncJobCoalesce.Decide(active, SyncJobKind.SyncOutputToS3, "out/a/y/");

        Assert.Equal(SyncCoalesceAction.Reuse, decision.Action);
        Assert.Equal(3, decision.Existing!.Id);
        Assert.Equal(@"\out\a", decision.Param1);
    }

    [Fact]
    public void OnlyJobsTheKeptJobCoversAreSuperseded()
    {
        var keep = Job(3, SyncJobStatus.Awaiting, @"\out\a");
        var active = new[] { keep, Job(4, SyncJobStatus.Awaiting, @"\out\a\x"), Job(5, SyncJobStatus.Awaiting, @"\other") };

        // Job 4 lies under the kept \out\a and is returned. Job 5 is elsewhere, and the kept job
        // itself is not listed.
        Assert.Equal([4], SyncJobCoalesce.Extras(active, keep).Select(job => job.Id));
    }

    [Fact]
    public void SyncRequestsRideAlongWaitOrCreate()
    {
        var running = new[] { Job(1, SyncJobStatus.Processing, @"\out") };

        // A path under a processing job rides along on it regardless of letter case. An unrelated
        // path waits, and with no active job a new one is created.
        Assert.Equal(SyncCoalesceAction.Reuse, SyncJobCoalesce.Decide(running, SyncJobKind.SyncOutputToS3, @"\OUT\sub").Action);
        Assert.Equal(SyncCoalesceAction.Await, SyncJobCoalesce.Decide(running, SyncJobKind.SyncOutputToS3, @"\other").Action);
        Assert.Equal(SyncCoalesceAction.Create, SyncJobCoalesce.Decide([], SyncJobKind.SyncOutputToS3, "x").Action);

        // Inputs of two different staging folders are never merged into one row.
        var staged = new[] { Job(4, SyncJobStatus.Awaiting, @"\A_INPUT_TALBEMEX\f") };
        Assert.Equal(SyncCoalesceAction.Await, SyncJobCoalesce.Decide(staged, SyncJobKind.SyncInputToZ, @"\B_INPUT_TALBEMEX\g").Action);
        var joined = SyncJobCoalesce.Decide(staged, SyncJobKind.SyncInputToZ, @"\a_input_talbemex\h");
        // The same staging folder in another letter case joins the waiting job, and Param1 is not
        // widened.
        Assert.Equal((SyncCoalesceAction.Reuse, (string?)null), (joined.Action, joined.Param1));
        // An input request does not ride along on a running output job.
        Assert.Equal(SyncCoalesceAction.Await, SyncJobCoalesce.Decide(running, SyncJobKind.SyncInputToZ, @"\in").Action);
    }
}
