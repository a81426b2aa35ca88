/*
 * Supplies the parts of the Windows update: fixed names for the zip and executable, its download
 * URL, a cache folder under local application data, and the install folder and executable path
 * taken from the running process. It also extracts the zip into a clean staging folder, builds a
 * PowerShell apply script and starts that script. SelfUpdateService calls these in order:
 * CacheDirectory, Extract, PackageRoot, InstallDirectory with ExePath, BuildScript, then
 * TryStartApplyScript. The script waits for the current process to exit before it copies the new
 * files and relaunches the executable.
 */
using System.IO.Compression;
using System.Diagnostics;

namespace SollaTro.App.Services.AppUpdate;

/// <summary>
/// Helpers for the Windows self-update path (zip + staged apply
/// script): download url, cache/install directory derivation, extraction
/// and script generation.
/// </summary>
public static class WindowsDesktopUpdate
{
    public const string ZipFileName = "update.zip";
    public const string ExeFileName = "talbeMex GPU.exe";
    public const string ZipUrl = "https://downloads.example/talbeMexGPU/Win/update.zip";
    /// <summary>
    /// Returns a single candidate, so DownloadFirstAsync makes only one attempt on Windows.
    /// </summary>
    public static IReadOnlyList<string> DownloadUrls() => [ZipUrl];

    public static string CacheDirectory()
    {
        return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "talbeMex",
            "SollaTro",
            "update");
    }

    /// <summary>
    /// Directory the installed desktop app lives in. Prefers the real
    /// process path; under <c>dotnet run</c> the host is dotnet.exe, in
    /// which case BaseDirectory is used instead.
    /// </summary>
    public static string InstallDirectory()
    {
        var processPath = Environment.ProcessPath;
        if (!string.IsNullOrWhiteSpace(processPath) && !IsDotNetHost(processPath))
        {
            var processDir = Path.GetDirectoryName(processPath);
            if (!string.IsNullOrWhiteSpace(processDir))
            {
                return processDir;
            }
        }

        // AppContext.BaseDirectory ends with a separator. Trimming it makes the result look like
        // GetDirectoryName output, for example C:\app\ becomes C:\app.
        return AppContext.BaseDirectory.TrimEnd(
            Path.DirectorySeparatorChar,
            Path.AltDirectorySeparatorChar);
    }

    public static string ExePath(string installDirectory)
    {
        var processPath = Environment.ProcessPath;
        // The running file is used only if it is a real .exe other than dotnet.exe. Otherwise the
        // path is built from installDirectory and ExeFileName.
        if (!string.IsNullOrWhiteSpace(processPath)
            && processPath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
            && !IsDotNetHost(processPath))
        {
            return processPath;
        }

        return Path.Combine(installDirectory, ExeFileName);
    }

    /// <summary>
    /// After ExtractToDirectory the payload may sit flat in staging or under
    /// one wrapper folder — accept either.
    /// </summary>
    public static string PackageRoot(string extractedDirectory)
    {
        if (File.Exists(Path.Combine(extractedDirectory, ExeFileName)))
        {
            return extractedDirectory;
        }

        var subs = Directory.GetDirectories(extractedDirectory);
        // Example: staging\pkg\ holding the exe returns staging\pkg. Two subfolders, or one
        // without the exe, fall through to staging, and the caller's exe check then fails.
        if (subs.Length == 1 && File.Exists(Path.Combine(subs[0], ExeFileName)))
        {
            return subs[0];
        }

        return extractedDirectory;
    }

    public static void Extract(string zipPath, string stagingDirectory)
    {
        if (Directory.Exists(stagingDirectory))
        {
            Directory.Delete(stagingDirectory, recursive: true);
        }

        Directory.CreateDirectory(stagingDirectory);
        ZipFile.ExtractToDirectory(zipPath, stagingDirectory, overwriteFiles: true);
    }

    public static string BuildScript(
        int processId,
        string sourceDirectory,
        string installDirectory,
        string exePath,
        string logPath)
    {
        var src = Quote(sourceDirectory);
        var dest = Quote(installDirectory);
        var exe = Quote(exePath);
        var log = Quote(logPath);

        // The $$ raw string interpolates only double braces, so PowerShell's single braces stay
        // literal. The script waits up to three minutes for processId to exit and exits 1 if it is
        // still running. It then waits up to 30 seconds until the exe can be opened exclusively,
        // copies the exe to a .bak file in the log folder, and copies each top-level entry of the
        // source over the destination. It restores the backup only if a copy error left the exe
        // missing, and relaunches the exe if it exists.
        return $$"""
$ErrorActionPreference = 'Stop'
$processId = {{processId}}
$source = {{src}}
$destination = {{dest}}
$exePath = {{exe}}
$log = {{log}}
$deadline = (Get-Date).AddMinutes(3)

function Write-UpdateLog([string]$message) {
    Add-Content -LiteralPath $log -Value ((Get-Date -Format 's') + ' ' + $message) -ErrorAction SilentlyContinue
}

Write-UpdateLog 'waiting for desktop to exit'
while ((Get-Date) -lt $deadline) {
    if ($null -eq (Get-Process -Id $processId -ErrorAction SilentlyContinue)) { break }
    Start-Sleep -Milliseconds 200
}
if ($null -ne (Get-Process -Id $processId -ErrorAction SilentlyContinue)) {
    Write-UpdateLog 'desktop is still running'
    exit 1
}

$unlockDeadline = (Get-Date).AddSeconds(30)
while ((Get-Date) -lt $unlockDeadline) {
    if (-not (Test-Path -LiteralPath $exePath)) { break }
    try {
        $stream = [System.IO.File]::Open($exePath, 'Open', 'ReadWrite', 'None')
        $stream.Dispose()
        break
    } catch {
        Start-Sleep -Milliseconds 200
    }
}

$backup = Join-Path ([System.IO.Path]::GetDirectoryName($log)) '{{ExeFileName}}.bak'
if (Test-Path -LiteralPath $exePath) {
    Copy-Item -LiteralPath $exePath -Destination $backup -Force
}

try {
    Get-ChildItem -LiteralPath $source -Force | ForEach-Object {
        Copy-Item -LiteralPath $_.FullName -Destination $destination -Recurse -Force
    }
    Write-UpdateLog 'files copied'
} catch {
    Write-UpdateLog $_.Exception.Message
    if ((Test-Path -LiteralPath $backup) -and -not (Test-Path -LiteralPath $exePath)) {
        Copy-Item -LiteralPath $backup -Destination $exePath -Force
    }
}

if (Test-Path -LiteralPath $exePath) {
    Start-Process -FilePath $exePath -WorkingDirectory $destination
    Write-UpdateLog 'relaunched'
} else {
    Write-UpdateLog 'exe missing after copy'
    exit 1
}
""";
    }

    /// <summary>
    /// Returns as soon as PowerShell starts, without waiting for it. The process is hidden, skips
    /// the user profile and bypasses the execution policy, so this unsigned local script can run.
    /// </summary>
    public static bool TryStartApplyScript(string scriptPath)
    {
        var psi = new ProcessStartInfo
        {
            FileName = "powershell.exe",
            UseShellExecute = false,
            CreateNoWindow = true,
            WorkingDirectory = Path.GetDirectoryName(scriptPath) ?? string.Empty,
        };
        psi.ArgumentList.Add("-NoProfile");
        psi.ArgumentList.Add("-ExecutionPolicy");
        psi.ArgumentList.Add("Bypass");
        psi.ArgumentList.Add("-File");
        psi.ArgumentList.Add(scriptPath);

        return Process.Start(psi) != null;
    }

    private static bool IsDotNetHost(string path) =>
        string.Equals(Path.GetFileName(path), "dotnet.exe", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Single quotes stop PowerShell from expanding $ inside paths, and doubling embedded quotes
    /// escapes them: O'Neil becomes 'O''Neil'.
    /// </summary>
    private static string Quote(string value) =>
        "'" + value.Replace("'", "''", StringComparison.Ordinal) + "'";
}
