using SollaTro.Core.Helper.Enum;

namespace SollaTro.Core.Helper.Unit;

/// <summary>
/// Formats a byte count in the largest unit that keeps the value at 1 or more, e.g. "1.5 MB";
/// the unit is always the last two characters once trimmed.
/// </summary>
public static class ConvertByteToHumanReadable
{
    public static string Convert(long bytes)
    {
        var unit = UnitTypeEnum.B;
        for (double value = Math.Abs((double)bytes); value >= 1024 && unit > UnitTypeEnum.EB; value /= 1024)
            unit--;
        return ConvertTo.ConvertByteTo(unit, bytes);
    }
}
