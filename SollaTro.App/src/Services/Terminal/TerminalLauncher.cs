using System.Diagnostics;

namespace SollaTro.App.Services.Terminal;

/// <summary>
/// Opens the desktop's terminal with an ssh line: cmd.exe on Windows, Terminal.app on macOS,
/// x-terminal-emulator (else xterm) elsewhere.
/// </summary>
public sealed class TerminalLauncher : ITerminalLauncher
{
    public bool TryLaunchSsh(string host, string port, string user)
    {
        var ssh = $"ssh -p {port} {user}@{host}";
        if (OperatingSystem.IsWindows())
            return Start("cmd.exe", "/k " + ssh);
        if (OperatingSystem.IsMacOS())
            return Start("osascript", $"-e \"tell application \\\"Terminal\\\" to do script \\\"{ssh}\\\"\"");
        return Start("x-terminal-emulator", "-e " + ssh) || Start("xterm", "-e " + ssh);
    }

    private static bool Start(string file, string args)
    {
        try
        {
            return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }) is not null;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
