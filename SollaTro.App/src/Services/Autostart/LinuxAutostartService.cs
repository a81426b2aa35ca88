/*
 * Turns login autostart on by writing a desktop entry that runs the current executable, and off by
 * deleting that entry. Any exception in either step is reported as false instead of being thrown.
 */
namespace SollaTro.App.Services.Autostart;

/// <summary>
/// Linux: the user's XDG autostart entry, <c>$XDG_CONFIG_HOME/autostart/sollatro.desktop</c>
/// (default <c>~/.config/autostart</c>), which starts this executable when the desktop session starts.
/// </summary>
public sealed class LinuxAutostartService : IAutostartService
{
    public static string EntryPath
    {
        get
        {
            var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            if (string.IsNullOrEmpty(config))
                config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
            return Path.Combine(config, "autostart", "sollatro.desktop");
        }
    }

    public bool SetEnabled(bool enabled)
    {
        try
        {
            if (!enabled)
            {
                File.Delete(EntryPath);
                return true;
            }

            // Falls back to the bare program name when the process path is unknown.
            var executable = Environment.ProcessPath ?? "sollatro";
            Directory.CreateDirectory(Path.GetDirectoryName(EntryPath)!);
            // Exec quotes the executable path, doubling backslashes and escaping double quotes, so
            // a path with spaces stays one argument.
            File.WriteAllText(EntryPath,
                "[Desktop Entry]\nType=Application\nName=SollaTro\n" +
                $"Exec=\"{executable.Replace("\\", "\\\\").Replace("\"", "\\\"")}\"\n" +
                "X-GNOME-Autostart-enabled=true\n");
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
