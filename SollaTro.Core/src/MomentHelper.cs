/*
 * Turns a count of seconds into readable text by greedy division through years, months, weeks,
 * days, hours, minutes and seconds. A year is 365.25 days (31557600 s), and a month is one twelfth
 * of that (2629800 s). ToHumanReadable lists every non-zero unit with English names, while
 * ToHumanReadableRounded keeps only the largest maxParts units from its own label table and may
 * round the last one up.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SollaTro.Core
{
    public class MomentHelper
    {
        /// <summary>
        /// Example: 90061 gives 1 day (86400), then 3661 left gives 1 hour, 61 gives 1 minute, and
        /// 1 second remains, so the result is "1 day 1 hour 1 minute 1 second".
        /// </summary>
        public static string ToHumanReadable(long totalSeconds)
        {
            var parts = new List<string>();

            long year = totalSeconds / 31557600;
            if (year > 0)
            {
                parts.Add($"{year} year{(year > 1 ? "s" : "")}");
                totalSeconds %= 31557600;
            }

            long month = totalSeconds / 2629800;
            if (month > 0)
            {
                parts.Add($"{month} month{(month > 1 ? "s" : "")}");
                totalSeconds %= 2629800;
            }

            long week = totalSeconds / 604800;
            if (week > 0)
            {
                parts.Add($"{week} week{(week > 1 ? "s" : "")}");
                totalSeconds %= 604800;
            }

            long day = totalSeconds / 86400;
            if (day > 0)
            {
                parts.Add($"{day} day{(day > 1 ? "s" : "")}");
                totalSeconds %= 86400;
            }

            long hour = totalSeconds / 3600;
            if (hour > 0)
            {
                parts.Add($"{hour} hour{(hour > 1 ? "s" : "")}");
                totalSeconds %= 3600;
            }

            long minute = totalSeconds / 60;
            if (minute > 0)
            {
                parts.Add($"{minute} minute{(minute > 1 ? "s" : "")}");
                totalSeconds %= 60;
            }

            // The seconds part is added even when zero if nothing else was, so 0 gives "0 second",
            // since the plural needs a value above 1.
            if (totalSeconds > 0 || parts.Count == 0)
                parts.Add($"{totalSeconds} second{(totalSeconds > 1 ? "s" : "")}");

            return string.Join(" ", parts);
        }

        /// <summary>
        /// Example: 3700 s yields giờ 1, phút 1 and giây 40. With maxParts 1, the dropped parts add
        /// up to 100 s, and 100/3600 is below 0.5, so the result is "1 giờ".
        /// </summary>
        public static string ToHumanReadableRounded(long totalSeconds, int maxParts = 2)
        {
            double remaining = totalSeconds;
            var units = new[]
            {
            ("năm", 31557600),
            ("tháng", 2629800),
            ("tuần", 604800),
            ("ngày", 86400),
            ("giờ", 3600),
            ("phút", 60),
            ("giây", 1)
        };

            var values = new List<(string Unit, int Value)>();

            foreach (var (unit, unitSeconds) in units)
            {
                if (remaining >= unitSeconds)
                {
                    int val = (int)Math.Floor(remaining / unitSeconds);
                    values.Add((unit, val));
                    remaining -= val * unitSeconds;
                }
            }

            // Reached for zero or negative input, since no unit passes the >= test.
            if (values.Count == 0)
                return "0 seconds";

            if (values.Count > maxParts)
            {
                // Rebuilds the seconds dropped beyond maxParts by looking each unit's size up by
                // its label.
                double restSeconds = remaining + values.Skip(maxParts).Sum(v =>
                    v.Value * units.First(u => u.Item1 == v.Unit).Item2);

                // Round up the last kept part when the remainder is large enough
                var lastUnit = units.First(u => u.Item1 == values[maxParts - 1].Unit);
                // Example: 5400 s with maxParts 1 gives giờ 1 and phút 30. The 1800 s left over is
                // 0.5 of an hour, so giờ becomes 2.
                if (restSeconds / lastUnit.Item2 >= 0.5)
                    values[maxParts - 1] = (lastUnit.Item1, values[maxParts - 1].Value + 1);

                // Truncation happens after rounding, so the rounded value is the one kept.
                values = values.Take(maxParts).ToList();
            }

            return string.Join(" ", values.Select(v => $"{v.Value} {v.Unit}{(v.Value > 1 ? "s" : "")}"));
        }

    }
}
