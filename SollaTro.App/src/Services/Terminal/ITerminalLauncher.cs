namespace SollaTro.App.Services.Terminal;

/// <summary>
/// Launches an OS-native terminal window (cmd.exe on Windows, Terminal.app on macOS, x-terminal-emulator on Linux) with a
/// connecting message + a ready-to-run `ssh` line, so the user can get a shell.
/// </summary>
public interface ITerminalLauncher
{
    /// <summary>Launches the platform terminal emulator on the user's OWN machine (a new window, fire-and-forget)
    /// with an `ssh` line in it.
    /// Returns whether the OS terminal emulator actually launched (false → the caller should surface an error, not a success notice).</summary>
    bool TryLaunchSsh(string host, string port, string user);
}
