namespace TalbeMex.Core;

/// <summary>DorvoNex sync version math (mirrors <c>Utils.ConvertSyncDataVersion</c> / bus ordinal fields).</summary>
public static class DorvoNexSyncVersion
{
    /// <summary>Dots are stripped; codes shorter than five digits are multiplied by ten (2.1.0 → 2100). Empty or non-numeric → 0.</summary>
    public static int ToVersionCode(string? version)
    {
        if (string.IsNullOrWhiteSpace(version)) return 0;
        // Trimming happens after the dots are removed. A space inside the string makes the parse
        // fail, which yields 0.
        var digits = version.Replace(".", "", StringComparison.Ordinal).Trim();
        if (digits.Length == 0 || !int.TryParse(digits, out var parsed)) return 0;
        // Five or more digits are kept unchanged: 2.1.14 gives 2114, which becomes 21140, but
        // 2.1.145 gives 21145.
        return digits.Length >= 5 ? parsed : parsed * 10;
    }

    /// <summary>DorvoNex <c>SettingsFile.Version</c> stores one leading digit only (e.g. <c>2.1.14-1</c> → <c>2</c>).</summary>
    public static int ToAppSyncCode(string? version)
    {
        if (string.IsNullOrWhiteSpace(version)) return 0;
        // Only the first character is read, so 10.0 yields 1 and a leading letter yields 0.
        var c = version.Trim()[0];
        return c is < '0' or > '9' ? 0 : c - '0';
    }

    public static AppOsType DetectOsType() =>
        OperatingSystem.IsWindows() ? AppOsType.Windows :
        OperatingSystem.IsMacOS() ? AppOsType.Mac :
        AppOsType.Linux;
}
