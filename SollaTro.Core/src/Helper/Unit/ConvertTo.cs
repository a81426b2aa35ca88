using System.Globalization;
using SollaTro.Core.Helper.Enum;

namespace SollaTro.Core.Helper.Unit;

/// <summary>
/// Formats a byte count in a given unit (1024 steps), e.g. (MB, 1572864) gives "1.5 MB".
/// </summary>
public static class ConvertTo
{
    public static string ConvertByteTo(UnitTypeEnum unit, long bytes)
    {
        var value = bytes / Math.Pow(1024, UnitTypeEnum.B - unit);
        return $"{value.ToString("0.##", CultureInfo.InvariantCulture)} {unit}";
    }
}
