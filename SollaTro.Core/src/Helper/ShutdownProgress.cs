/*
 * Keeps a per-machine display value for shutdown progress. It holds back an incoming percent that
 * only repeats the remembered heartbeat reading, until the reading actually moves. RememberRunning
 * and Begin store that remembered value in Stale, Shown compares each reading against it and
 * writes Live, and Clear drops both entries.
 */
using System.Collections.Concurrent;

namespace SollaTro.Core.Helper;

/// <summary>关机确认弹窗进度读数的平滑器。</summary>
public static class ShutdownProgress
{
    /// <summary>每台机记下的心跳进度；未记录时 incoming≥100 记 incoming，否则记 −1。</summary>
    private static readonly ConcurrentDictionary<long, int> Stale = new();

    /// <summary>已显示高水位。</summary>
    private static readonly ConcurrentDictionary<long, int> Live = new();

    /// <summary>记住心跳进度，并清掉已显示值。</summary>
    public static void RememberRunning(long machineId, int percent)
    {
        // Ids of zero or below are never recorded, so Shown treats them with its stateless branch.
        if (machineId <= 0) return;
        Stale[machineId] = Clamp(percent);
        // Removing Live makes the next Shown start from 0, so a reading equal to the remembered
        // percent is held back instead of shown.
        Live.TryRemove(machineId, out _);
    }

    /// <summary>弹窗打开时调用：把 stale 钉成 <paramref name="percentWhileRunning"/>，Live 清零。</summary>
    public static void Begin(long machineId, int percentWhileRunning)
    {
        if (machineId <= 0) return;
        Stale[machineId] = Clamp(percentWhileRunning);
        Live[machineId] = 0;
    }

    /// <summary>单次平滑判决；<paramref name="machineId"/> ≤ 0 时：incoming≤0 或 ≥100 → 0，否则原值。</summary>
    public static int Shown(long machineId, int incoming)
    {
        incoming = Clamp(incoming);
        if (machineId <= 0)
        {
            if (incoming is <= 0 or >= 100) return 0;
            return incoming;
        }

        var lastDisp = Live.GetOrAdd(machineId, 0);
        if (!Stale.TryGetValue(machineId, out var stale))
        {
            // With nothing remembered, only a reading of 100 is kept as stale; -1 can never match,
            // because readings are clamped to 0..100.
            stale = incoming >= 100 ? incoming : -1;
            Stale[machineId] = stale;
        }

        // Example: after Begin(7, 40), Shown(7, 40) returns 0 because 40 repeats the stale value.
        // Shown(7, 45) then returns 45 and sets stale to -1, after which a reading of 40 would be
        // shown.
        var equalsArchived = lastDisp == 0 && stale >= 0 && incoming == stale;
        // A zero reading never replaces what is shown; the previous value is returned.
        if (!equalsArchived && incoming > 0)
        {
            lastDisp = incoming;
            Live[machineId] = lastDisp;
            Stale[machineId] = -1;
        }
        return lastDisp;
    }

    /// <summary>清掉该机的两本账。</summary>
    public static void Clear(long machineId)
    {
        if (machineId <= 0) return;
        Stale.TryRemove(machineId, out _);
        Live.TryRemove(machineId, out _);
    }

    private static int Clamp(int percent) => Math.Clamp(percent, 0, 100);
}
