using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SollaTro.Core.Dto.Sync;

// Parses rclone stats output into a percentage, a short transfer detail and the name of the
// file currently being transferred.
public static class RcloneLogReader
{
    /// <summary>
    /// A default Summary has no percent, no detail and no file name. That is what blank input
    /// returns.
    /// </summary>
    public readonly record struct Summary(int? Percent, string Detail, string FileName);

    // e.g. "Transferred:   70.152 MiB / 2.744 GiB, 2%, 39.882 KiB/s, ETA 18h57m43s"
    private static readonly Regex TransferredPattern = new(
        @"Transferred:\s+(?<done>[\d.]+)\s*(?<doneUnit>B|KiB|MiB|GiB|TiB)\s*/\s*(?<total>[\d.]+)\s*(?<totalUnit>B|KiB|MiB|GiB|TiB)\s*,\s*(?<pct>\d+)%\s*,\s*(?<speed>[\d.]+)\s*(?<speedUnit>B|KiB|MiB|GiB|TiB)/s\s*,\s*ETA\s+(?<eta>\S+)",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);

    // e.g. "hdmi_19.exr:  40% / 406.526 KiB, 846.218 KiB/s, 00m00s"
    private static readonly Regex FilePattern = new(
        @"^(?<name>.+?):\s*\d+%\s*/",
        RegexOptions.CultureInvariant | RegexOptions.Compiled);

    public static Summary Read(string log)
    {
        if (string.IsNullOrWhiteSpace(log))
        {
            return default;
        }

        int? percent = null;
        string detail = null;
        string fileName = null;

        // Every line is scanned, and a later match overwrites an earlier one. The last stats line
        // and the last file line therefore win.
        foreach (var raw in log.Split('\n', '\r'))
        {
            // Leading '*' markers are removed so that bulleted file lines still match the file
            // pattern.
            var line = raw.Trim().TrimStart('*').Trim();
            if (line.Length == 0)
            {
                continue;
            }

            var transferred = TransferredPattern.Match(line);
            if (transferred.Success)
            {
                // If the percent digits do not parse, the percent stays at its previous value, but
                // the detail is still built.
                if (int.TryParse(transferred.Groups["pct"].Value, NumberStyles.Integer,
                        CultureInfo.InvariantCulture, out var value))
                {
                    percent = value;
                }

                // Example: the sample stats line gives "70.152 MiB / 2.744 GiB · 39.882 KiB/s ·
                // ETA 18h57m43s".
                detail = transferred.Groups["done"].Value + " " + transferred.Groups["doneUnit"].Value +
                         " / " + transferred.Groups["total"].Value + " " + transferred.Groups["totalUnit"].Value +
                         " · " + transferred.Groups["speed"].Value + " " + transferred.Groups["speedUnit"].Value +
                         "/s · ETA " + transferred.Groups["eta"].Value;
                continue;
            }

            // Skip any other stats label so they are never mistaken for a file name.
            if (IsStatsLabel(line))
            {
                continue;
            }

            var file = FilePattern.Match(line);
            if (file.Success)
            {
                // The name is matched lazily up to the first ":" that is followed by a percent and
                // a '/'. A name that itself contains ": NN% /" would therefore be cut short.
                fileName = file.Groups["name"].Value.Trim();
            }
        }

        return new Summary(percent, detail, fileName);
    }

    // A trailing "FileName: NN% / ..." line is an in-flight file transfer; labelled lines such as
    // "Transferred:", "Checks:" and "Elapsed time:" describe stats instead and are skipped here.
    private static bool IsStatsLabel(string line)
        => line.StartsWith("Transferred:", StringComparison.OrdinalIgnoreCase)
           || line.StartsWith("Checks:", StringComparison.OrdinalIgnoreCase)
           || line.StartsWith("Elapsed time:", StringComparison.OrdinalIgnoreCase)
           || line.StartsWith("Listed:", StringComparison.OrdinalIgnoreCase)
           || line.StartsWith("Deleted:", StringComparison.OrdinalIgnoreCase)
           || line.StartsWith("Renamed:", StringComparison.OrdinalIgnoreCase)
           || line.StartsWith("Transferring:", StringComparison.OrdinalIgnoreCase)
           || line.StartsWith("ERROR", StringComparison.OrdinalIgnoreCase)
           || line.StartsWith("NOTICE", StringComparison.OrdinalIgnoreCase);
}
