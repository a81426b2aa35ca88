namespace TalbeMex.Core;

/// <summary>
/// Kind → notification settings column. Without a settings row every kind is notified;
/// with one, only when the flag reads as on.
/// </summary>
public static class BellNotificationRules
{
    /// <summary>
    /// Kinds without a column mapping throw, so any new kind needs a case here before it is used.
    /// </summary>
    public static string SettingColumn(BellNotificationKind kind) => kind switch
    {
        BellNotificationKind.Recharge => "RECHARGE",
        BellNotificationKind.MachineIsRunning => "BOOT_SUCCESS",
        BellNotificationKind.BillingShutdown or BellNotificationKind.CreatedFixedRental => "BALANCE_CHANGE",
        _ => throw new ArgumentOutOfRangeException(nameof(kind)),
    };

    public static bool IsFlagOn(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return false;
        var value = text.Trim().ToLowerInvariant();
        // Only "1", "t" or "true" (any case, trimmed) read as on; "yes", "on" and blank read as
        // off.
        return value is "1" or "t" or "true";
    }

    public static bool ShouldNotify(bool settingsRowExists, string? flagText) =>
        !settingsRowExists || IsFlagOn(flagText);
}
