using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Converters.Machine;

/// <summary>
/// Builds the banner text for a machine that is still booting. Inputs: [1] progress
/// percent, [2] displayed percent (falls back to [1]), optional [4] agent-connected flag.
/// With the agent connected the progress percent is shown as is; otherwise the larger of
/// the two. 100 or more shows "Machine.List.Finishing", a positive percent (or a connected
/// agent) shows "Machine.List.BootingPercentFormat", and 0 shows "Machine.List.Analyzing".
/// </summary>
public sealed class MachineBootingStatusTextConverter : IMultiValueConverter
{
    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Index 2 is required, so fewer than three values shows nothing. Index 0 is never read,
        // and the agent flag sits at index 4, so index 3 is skipped.
        if (values.Count < 3)
            return null;

        var loc = Services.Localization.LocalizationService.Instance;

        int progress  = ToInt(values[1]);
        // An unparseable displayed value falls back to progress, so percent never drops below
        // progress on bad input.
        int displayed = ToInt(values[2], progress);
        bool agentConnected = values.Count > 4 && values[4] is bool connected && connected;
        // Without the agent, the larger value is shown, so progress 30 and displayed 45 shows 45.
        // With the agent connected, 30 is shown even if displayed is higher.
        var percent = agentConnected ? progress : Math.Max(progress, displayed);

        if (percent >= 100)
            return loc["Machine.List.Finishing"];

        // Percentage display outright when agent is connect
        if (agentConnected || percent > 0)
            return string.Format(culture, loc["Machine.List.BootingPercentFormat"], percent);

        return loc["Machine.List.Analyzing"];
    }

    /// <summary>Converts a bound int / numeric value to an int.</summary>
    private static int ToInt(object? value, int fallback = 0)
        => value switch
        {
            int i    => i,
            long l   => (int)l,
            short s  => s,
            byte b   => b,
            decimal d => (int)d,
            double db => (int)Math.Round(db),
            float f   => (int)Math.Round(f),
            _ => int.TryParse(System.Convert.ToString(value, CultureInfo.InvariantCulture),
                              NumberStyles.Any, CultureInfo.InvariantCulture, out var p) ? p : fallback
        };
}
