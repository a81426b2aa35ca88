/*
 * Replaces the installed macOS app bundle from a downloaded disk image. BuildScript produces a
 * bash script that TryStartApplyScript runs. That script waits for this process to exit before it
 * swaps the bundle found by ResolveAppBundlePath.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SollaTro.App.Services.AppUpdate;

/// <summary>
/// Helpers for the macOS self-update path (.dmg + staged apply script): download url, cache
/// directory, the installed .app bundle and the script that swaps it after this process exits.
/// </summary>
public static class MacDesktopUpdate
{
    public static string DmgFileName => RuntimeInformation.OSArchitecture == Architecture.Arm64
        ? "talbeMexGPU_MacOS_arm64.dmg"
        : "talbeMexGPU_MacOS_x64.dmg";

    public static IReadOnlyList<string> DownloadUrls() => ["https://downloads.example/talbeMexGPU/MacOS/" + DmgFileName];

    public static string CacheDirectory() => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Caches", "SollaTro", "update");

    /// <summary>The .app folder that holds <paramref name="processPath"/> (default: this process), or null.</summary>
    public static string? ResolveAppBundlePath(string? processPath)
    {
        // Starts from the folder of the given path, else of the running executable, else of the
        // base directory, and climbs one parent at a time. For a path inside X.app/Contents/MacOS
        // it returns the X.app folder.
        var dir = Path.GetDirectoryName(processPath ?? Environment.ProcessPath ?? AppContext.BaseDirectory);
        while (!string.IsNullOrEmpty(dir))
        {
            if (dir.EndsWith(".app", StringComparison.OrdinalIgnoreCase))
                return dir;
            dir = Path.GetDirectoryName(dir);
        }
        return null;
    }

    /// <summary>
    /// Every interpolated path passes through Quote, so spaces and quotes survive the shell. The
    /// script polls with kill -0 until the process is gone and mounts the image at a temporary
    /// point. It moves the old bundle to .bak and copies the image's first top-level .app in its
    /// place, moving the backup back if a step fails. It then detaches the image and reopens the
    /// app.
    /// </summary>
    public static string BuildScript(int processId, string dmgPath, string appBundlePath, string logPath)
    {
        var dmg = Quote(dmgPath);
        var app = Quote(appBundlePath);
        var log = Quote(logPath);
        return $$"""
#!/bin/bash
log={{log}}
while kill -0 {{processId}} 2>/dev/null; do sleep 0.2; done
mount=$(mktemp -d)
if ! hdiutil attach -nobrowse -quiet -mountpoint "$mount" {{dmg}} >>"$log" 2>&1; then echo "attach failed" >>"$log"; exit 1; fi
source=$(find "$mount" -maxdepth 1 -name '*.app' | head -n 1)
if [ -n "$source" ]; then
  rm -rf {{app}}.bak && mv {{app}} {{app}}.bak && ditto "$source" {{app}} >>"$log" 2>&1 || mv {{app}}.bak {{app}}
  rm -rf {{app}}.bak
fi
hdiutil detach -quiet "$mount" >>"$log" 2>&1
open {{app}}
""";
    }

    public static bool TryStartApplyScript(string scriptPath)
    {
        var psi = new ProcessStartInfo("/bin/bash") { UseShellExecute = false };
        psi.ArgumentList.Add(scriptPath);
        return Process.Start(psi) != null;
    }

    /// <summary>
    /// Single-quotes a value for bash by closing and reopening the quote around each embedded
    /// quote, so it's becomes 'it'\''s'.
    /// </summary>
    private static string Quote(string value) => "'" + value.Replace("'", "'\\''", StringComparison.Ordinal) + "'";
}
