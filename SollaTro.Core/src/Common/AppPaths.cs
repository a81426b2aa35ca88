namespace SollaTro.Core.Common;

/// <summary>
/// Đường dẫn config/log theo từng OS.
/// - macOS: thư mục SpecialFolder.ApplicationData + talbeMex.
/// - Các OS khác: theo XDG Base Directory spec (chuẩn freedesktop.org).
///   - Config: $XDG_CONFIG_HOME/talbeMex (fallback ~/.config/talbeMex)
///   - Data/log: $XDG_DATA_HOME/talbeMex (fallback ~/.local/share/talbeMex)
/// </summary>
public static class AppPaths
{
    private const string AppName = "talbeMex";

    /// <summary>Thư mục config của người dùng.</summary>
    public static string GetConfigDirectory()
    {
        // On macOS the config and data directories are the same folder.
        if (OperatingSystem.IsMacOS())
        {
            return Path.Combine(MacApplicationSupport(), AppName);
        }

        var xdgConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        // An empty variable is treated the same as an unset one.
        if (string.IsNullOrEmpty(xdgConfigHome))
        {
            xdgConfigHome = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
        }

        return Path.Combine(xdgConfigHome, AppName);
    }

    /// <summary>Thư mục dữ liệu/log của người dùng.</summary>
    public static string GetDataDirectory()
    {
        if (OperatingSystem.IsMacOS())
        {
            return Path.Combine(MacApplicationSupport(), AppName);
        }

        var xdgDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        if (string.IsNullOrEmpty(xdgDataHome))
        {
            xdgDataHome = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
        }

        return Path.Combine(xdgDataHome, AppName);
    }

    /// <summary>Thư mục SpecialFolder.ApplicationData trên macOS.</summary>
    private static string MacApplicationSupport()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    }
    /// <summary>
    /// The logs folder sits under the data directory, e.g. ~/.local/share/talbeMex/logs.
    /// </summary>
    public static string GetLogDirectory() => Path.Combine(GetDataDirectory(), "logs");
}
