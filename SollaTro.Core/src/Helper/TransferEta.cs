/*
 * Estimates the remaining transfer time from percent-complete readings, with one instance per
 * machine id held in a shared static map. Update keeps up to eight timestamped samples of distinct
 * percentages and extrapolates linearly from the oldest to the newest. When no rate can be
 * computed, it returns the last text; Format renders the result.
 */
using System.Collections.Concurrent;

namespace SollaTro.Core.Helper;

/// <summary>由完成百分比换算预估剩余时间。</summary>
public sealed class TransferEta
{
    /// <summary>尚无有效读数时的界面占位。</summary>
    public const string Pending = "...";

    private static readonly ConcurrentDictionary<long, TransferEta> ByMachine = new();

    /// <summary>按机 TransferEta 实例。</summary>
    public static TransferEta For(long machineId) => ByMachine.GetOrAdd(machineId, _ => new TransferEta());

    /// <summary>
    /// The next For call then builds a fresh instance with no samples and the Pending text.
    /// </summary>
    public static void Reset(long machineId) => ByMachine.TryRemove(machineId, out _);

    private readonly List<(DateTime t, int pct)> _samples = new();
    private string _last = Pending;

    /// <summary>记一拍量测样本并重算剩余时间（格式见 <see cref="Format"/>）。</summary>
    public string Update(int percent, DateTime utcNow)
    {
        percent = Math.Clamp(percent, 0, 100);
        if (percent >= 100)
        {
            _samples.Clear();
            _last = Format(TimeSpan.Zero);
            return _last;
        }

        if(_samples.Count > 0 && percent < _samples[^1].pct){
            _samples.Clear();
            _last = Pending;//进度倒退：别拿陈旧样本沿用旧读数。
        }

        // Repeated percentages are not added, so the newest sample keeps the time its percent was
        // first seen.
        if(_samples.Count == 0 || _samples[^1].pct != percent)
        {

            _samples.Add((utcNow, percent));
            // Dropping the oldest sample past eight bases the rate on recent progress only.
            if(_samples.Count > 8)
                _samples.RemoveAt(0);
        }


        if(_samples.Count < 2)
        {
            return _last;// 单个采样：没有变化率，维持上一拍。
        }

        var (t0, p0) = _samples[0];
        var (t1, p1) = _samples[^1];
        var dp = p1 - p0;
        var dt = t1 - t0;
        // When there is no progress or the window is under 0.25 s, the previous text is returned
        // unchanged.
        if (dp <= 0 || dt.TotalSeconds < 0.25)
            return _last;
        // Example: 20% at 0 s and 30% at 10 s give dp=10 and dt=10 s, so (100-30)*10/10 = 70 s,
        // shown as "1m 10s".
        var any = (100 - p1) * dt.TotalSeconds / dp;
        if (any < 0) any = 0;
        _last = Format(TimeSpan.FromSeconds(any));
        return _last;
    }

    /// <summary>剩余时间的显示文本。</summary>
    public static string Format(TimeSpan remaining)
    {
        if (remaining <= TimeSpan.Zero)
            return "0s";
        // Hours is the hours component, so under one hour the text is minutes and seconds, e.g. 90
        // s gives "1m 30s".
        if (remaining.TotalDays < 1 && remaining.Hours == 0)
            return $"{remaining.Minutes}m {remaining.Seconds}s";
        if (remaining.TotalDays < 1)
            return $"{remaining.Hours}h {remaining.Minutes}m";
        // From one day up, seconds are dropped, e.g. 26.5 hours gives "1d 2h 30m".
        return $"{(int)Math.Floor(remaining.TotalDays)}d {remaining.Hours}h {remaining.Minutes}m";
    }
}
