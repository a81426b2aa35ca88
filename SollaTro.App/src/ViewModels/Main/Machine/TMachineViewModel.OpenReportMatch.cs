using System.Globalization;
using SollaTro.Core.Dto.Payment;

namespace SollaTro.App.ViewModels.Main.Machine;

/// <summary>Pure matching helper for the machine payment-history rows.</summary>
public static class OpenReportMatch
{
    /// <summary>
    /// True when <paramref name="rows"/> contains a row with extra service id 8 whose status is
    /// 1 or 2 and whose text field <b>MachineId</b> equals <paramref name="machineId"/> as a long
    /// (exact match).
    /// </summary>
    public static bool ForMachine(IEnumerable<ExtraServiceHistoryDto> rows, long machineId)
        => rows.Any(row =>
               row.ExtraServiceId == 8
               && row.Status is 1 or 2
               && long.TryParse(row.MachineId, NumberStyles.Integer, CultureInfo.InvariantCulture, out var m)
               && m == machineId);
}
