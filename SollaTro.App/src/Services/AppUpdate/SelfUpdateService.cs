/*
 * Downloads and installs an application update, with a branch for each operating system. On
 * Windows and macOS it downloads a package, writes an apply script into a per-platform cache
 * folder and starts that script. On any other system it downloads a .deb and installs it with
 * apt-get through pkexec. All three branches download through DownloadFirstAsync, which tries
 * candidate URLs in order, streams to a fixed cache file and reports percentage progress. Failures
 * and cancellation are returned as SelfUpdateResult values instead of being thrown.
 * DeleteCachedInstaller clears the cached downloads and staged files of all three platforms, and
 * it runs after every Linux attempt.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.CompilerServices;
using SollaTro.Core.Helper;

namespace SollaTro.App.Services.AppUpdate;

/// <summary>
/// Default self-update service. Linux: downloads the .deb and installs it
/// through the system package manager (<c>apt-get</c> under
/// <c>pkexec</c>). macOS: downloads the .dmg, stages an apply script that
/// replaces the running .app after this process exits. Windows: downloads
/// the update zip, extracts it and stages a PowerShell apply script that
/// copies the files over the install directory after this process exits.
/// Catches every exception and returns a non-success result so no caller
/// can crash.
/// </summary>
public sealed class SelfUpdateService : ISelfUpdateService
{
    /// <summary>
    /// Fixed name for the Linux download, so each attempt overwrites the previous file and cleanup
    /// knows exactly which file to delete.
    /// </summary>
    private const string DebFileName = "sollaTro-update.deb";

    /// <summary>
    /// The returned result tells the outcome apart: Canceled, DownloadFailed, InstallFailed or
    /// Success. On Linux, Success means apt-get exited with code 0. On Windows and macOS, Success
    /// only means the apply script was started.
    /// </summary>
    public async Task<SelfUpdateResult> DownloadAndInstallAsync(
        IProgress<SelfUpdateProgress> progress,
        CancellationToken cancellationToken = default)
    {
        // The Windows and macOS branches return before the try/finally below, so their downloads
        // stay in the cache for the apply script. Only the Linux path deletes its download here.
        if (OperatingSystem.IsWindows())
        {
            return await DownloadAndStageWindowsAsync(progress, cancellationToken);
        }
        if (OperatingSystem.IsMacOS())
        {
            return await DownloadAndStageMacAsync(progress, cancellationToken);
        }

        try
        {
            string debPath;
            // The download has its own try so that download errors map to DownloadFailed, while
            // install problems map to InstallFailed.
            try
            {
                debPath = await DownloadAsync(progress, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                return SelfUpdateResult.Canceled;
            }
            catch (Exception)
            {
                return SelfUpdateResult.DownloadFailed;
            }

            // A null percentage reports a stage whose progress is unknown.
            progress.Report(new SelfUpdateProgress(SelfUpdateStage.Installing, null));
            var success = await InstallAsync(debPath, cancellationToken);
            // InstallAsync swallows the OperationCanceledException thrown when its wait is
            // canceled and returns false. This check turns that false into Canceled instead of
            // InstallFailed.
            if (cancellationToken.IsCancellationRequested)
            {
                return SelfUpdateResult.Canceled;
            }
            return success ? SelfUpdateResult.Success : SelfUpdateResult.InstallFailed;
        }
        finally
        {
            // Never leave the downloaded .deb cached, in any path.
            DeleteCachedInstaller();
        }
    }

    /// <summary>
    /// Runs the same cleanup outside an update, for example to remove files left behind by an
    /// earlier run.
    /// </summary>
    public void CleanupStaleInstaller()
    {
        DeleteCachedInstaller();
    }

    /// <summary>
    /// Removes every cached update installer and staged update files.
    /// </summary>
    private static void DeleteCachedInstaller()
    {
        // Each platform's files are deleted in a separate try. A failure on one platform therefore
        // does not stop the others from being cleaned, and all three run whichever OS is current.
        try
        {
            File.Delete(Path.Combine(GetCacheDir(), DebFileName));
        }
        catch (Exception)
        {
            // Best-effort.
        }

        // The staging folder is removed recursively because it holds the whole extracted package.
        try
        {
            var windowsCacheDir = WindowsDesktopUpdate.CacheDirectory();
            File.Delete(Path.Combine(windowsCacheDir, WindowsDesktopUpdate.ZipFileName));
            var staging = Path.Combine(windowsCacheDir, "staging");
            if (Directory.Exists(staging))
                Directory.Delete(staging, recursive: true);
        }
        catch (Exception)
        {
            // Best-effort.
        }

        try
        {
            var macCacheDir = MacDesktopUpdate.CacheDirectory();
            File.Delete(Path.Combine(macCacheDir, "talbeMexGPU_MacOS_arm64.dmg"));
            File.Delete(Path.Combine(macCacheDir, "talbeMexGPU_MacOS_x64.dmg"));
            File.Delete(Path.Combine(macCacheDir, "apply-update.sh"));
        }
        catch (Exception)
        {
            // Best-effort.
        }
    }

    private static async Task<SelfUpdateResult> DownloadAndStageMacAsync(
        IProgress<SelfUpdateProgress> progress, CancellationToken cancellationToken)
    {
        // Resolve the installed .app BEFORE downloading — if the bundle
        // path cannot be found, skip the download entirely.
        var appBundlePath = MacDesktopUpdate.ResolveAppBundlePath(null);
        // A missing bundle path is reported as InstallFailed, because nothing was downloaded.
        if (string.IsNullOrWhiteSpace(appBundlePath))
        {
            return SelfUpdateResult.InstallFailed;
        }

        string dmgPath;
        try
        {
            // The download goes to the macOS cache directory under MacDesktopUpdate.DmgFileName,
            // and DownloadFirstAsync returns that full path.
            dmgPath = await DownloadFirstAsync(
                MacDesktopUpdate.DownloadUrls(),
                MacDesktopUpdate.CacheDirectory(),
                MacDesktopUpdate.DmgFileName,
                progress,
                cancellationToken);
        }
        catch (OperationCanceledException)
        {
            return SelfUpdateResult.Canceled;
        }
        catch (Exception)
        {
            return SelfUpdateResult.DownloadFailed;
        }

        progress.Report(new SelfUpdateProgress(SelfUpdateStage.Installing, null));
        try
        {
            // Checks for cancellation once more between the download and writing the script, so a
            // cancel in that gap returns Canceled before anything is staged.
            cancellationToken.ThrowIfCancellationRequested();
            var cacheDir = MacDesktopUpdate.CacheDirectory();
            // Creates the cache directory in case it does not exist yet.
            Directory.CreateDirectory(cacheDir);
            var scriptPath = Path.Combine(cacheDir, "apply-update.sh");
            var script = MacDesktopUpdate.BuildScript(
                Environment.ProcessId,
                dmgPath,
                appBundlePath,
                Path.Combine(cacheDir, "apply-update.log"));
            // LF-only: bash chokes on CRLF shebangs.
            await File.WriteAllTextAsync(scriptPath, script.Replace("\r\n", "\n", StringComparison.Ordinal), cancellationToken);
            // Success here only means the script process started. The replacement itself happens
            // after this process exits.
            return MacDesktopUpdate.TryStartApplyScript(scriptPath)
                ? SelfUpdateResult.Success
                : SelfUpdateResult.InstallFailed;
        }
        catch (OperationCanceledException)
        {
            return SelfUpdateResult.Canceled;
        }
        catch (Exception)
        {
            return SelfUpdateResult.InstallFailed;
        }
    }

    private static async Task<SelfUpdateResult> DownloadAndStageWindowsAsync(
        IProgress<SelfUpdateProgress> progress, CancellationToken cancellationToken)
    {
        string zipPath;
        try
        {
            zipPath = await DownloadFirstAsync(
                WindowsDesktopUpdate.DownloadUrls(),
                WindowsDesktopUpdate.CacheDirectory(),
                WindowsDesktopUpdate.ZipFileName,
                progress,
                cancellationToken);
        }
        catch (OperationCanceledException)
        {
            return SelfUpdateResult.Canceled;
        }
        catch (Exception)
        {
            return SelfUpdateResult.DownloadFailed;
        }

        progress.Report(new SelfUpdateProgress(SelfUpdateStage.Installing, null));
        try
        {
            // Checks for cancellation once more before extraction, which deletes and refills the
            // staging folder.
            cancellationToken.ThrowIfCancellationRequested();
            var cacheDir = WindowsDesktopUpdate.CacheDirectory();
            var stagingDir = Path.Combine(cacheDir, "staging");
            // Extract wipes the staging folder first, so files from an earlier package cannot mix
            // into this one.
            WindowsDesktopUpdate.Extract(zipPath, stagingDir);
            var packageRoot = WindowsDesktopUpdate.PackageRoot(stagingDir);
            // Stops before writing a script if the package has no main executable, either at its
            // root or in a single wrapper folder. The install directory is left untouched.
            if (!File.Exists(Path.Combine(packageRoot, WindowsDesktopUpdate.ExeFileName)))
            {
                return SelfUpdateResult.InstallFailed;
            }

            // The script copies the package into the folder this process runs from and relaunches
            // ExePath afterwards.
            var installDir = WindowsDesktopUpdate.InstallDirectory();
            var scriptPath = Path.Combine(cacheDir, "apply-update.ps1");
            var script = WindowsDesktopUpdate.BuildScript(
                Environment.ProcessId,
                packageRoot,
                installDir,
                WindowsDesktopUpdate.ExePath(installDir),
                Path.Combine(cacheDir, "apply-update.log"));
            await File.WriteAllTextAsync(scriptPath, script, cancellationToken);
            return WindowsDesktopUpdate.TryStartApplyScript(scriptPath)
                ? SelfUpdateResult.Success
                : SelfUpdateResult.InstallFailed;
        }
        catch (OperationCanceledException)
        {
            return SelfUpdateResult.Canceled;
        }
        catch (Exception)
        {
            return SelfUpdateResult.InstallFailed;
        }
    }

    /// <summary>
    /// The default bucket url is tried first, followed by the feed sibling
    /// url when it differs.
    /// </summary>
    private static IReadOnlyList<string> GetDownloadUrls()
    {
        // The file name is the last path segment of the URL. It is passed to
        // AppUpdateHelper.GetFeedSiblingUrl, whose result becomes the second candidate.
        const string defaultUrl = "https://downloads.example/talbeMexGPU/Linux/talbeMexGPU_Linux.deb";
        var fileName = Path.GetFileName(new Uri(defaultUrl).AbsolutePath);
        var sibling = AppUpdateHelper.GetFeedSiblingUrl(fileName);
        // The comparison ignores case, so a sibling that differs only in letter case counts as the
        // same URL and is not downloaded twice.
        return string.Equals(defaultUrl, sibling, StringComparison.OrdinalIgnoreCase)
            ? [defaultUrl]
            : [defaultUrl, sibling];
    }

    /// <summary>
    /// This is the Linux download: the .deb candidates go to the XDG cache folder under
    /// DebFileName.
    /// </summary>
    private static Task<string> DownloadAsync(IProgress<SelfUpdateProgress> progress, CancellationToken cancellationToken)
    {
        return DownloadFirstAsync(GetDownloadUrls(), GetCacheDir(), DebFileName, progress, cancellationToken);
    }

    /// <summary>
    /// Tries each url in order; the LAST attempt's failure rethrows.
    /// Cancellation is never masked — it propagates immediately.
    /// </summary>
    private static async Task<string> DownloadFirstAsync(
        IReadOnlyList<string> urls,
        string cacheDir,
        string fileName,
        IProgress<SelfUpdateProgress> progress,
        CancellationToken cancellationToken)
    {
        // Holds the most recent failure, so that when every URL fails the error from the last one
        // is rethrown.
        Exception? lastError = null;
        foreach (var url in urls)
        {
            try
            {
                return await DownloadFromAsync(url, cacheDir, fileName, progress, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Rethrowing cancellation stops the loop at once instead of moving on to the next
                // URL.
                throw;
            }
            catch (Exception ex)
            {
                lastError = ex;
            }
        }

        // An empty URL list never sets lastError, so it ends in InvalidOperationException. The
        // callers turn that into DownloadFailed.
        throw lastError ?? new InvalidOperationException("No update download URL is configured.");
    }

    private static async Task<string> DownloadFromAsync(
        string url, string cacheDir, string fileName,
        IProgress<SelfUpdateProgress> progress, CancellationToken cancellationToken)
    {
        // The destination file is created fresh on each attempt, so a failed partial download is
        // overwritten by the next URL.
        Directory.CreateDirectory(cacheDir);
        var destPath = Path.Combine(cacheDir, fileName);

        using var client = new HttpClient();
        // ResponseHeadersRead returns once the headers arrive, so the body is streamed in chunks
        // instead of being buffered whole in memory.
        using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        // A non-success status throws HttpRequestException, and DownloadFirstAsync then moves on
        // to the next URL.
        response.EnsureSuccessStatusCode();

        // ContentLength is null when the server sends no length. In that case progress is reported
        // without a percentage.
        var totalBytes = response.Content.Headers.ContentLength;
        await using var httpStream = await response.Content.ReadAsStreamAsync(cancellationToken);
        await using var fileStream = File.Create(destPath);

        var buffer = new byte[81920];
        long totalRead = 0;
        int read;
        while ((read = await httpStream.ReadAsync(buffer, cancellationToken)) > 0)
        {
            await fileStream.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
            totalRead += read;

            // Example: a total of 2,000,000 bytes with 500,000 read gives 25.0. A missing or zero
            // total gives null, which also avoids dividing by zero.
            double? pct = totalBytes is > 0 ? (double)totalRead / totalBytes.Value * 100.0 : null;
            progress.Report(new SelfUpdateProgress(SelfUpdateStage.Downloading, pct));
        }

        return destPath;
    }

    /// <summary>
    /// Returns true only when pkexec ran apt-get and it exited with code 0. A failed start, a
    /// denied authorization, any exception or a cancel all return false.
    /// </summary>
    private static async Task<bool> InstallAsync(string debPath, CancellationToken cancellationToken)
    {
        try
        {
            // Output is redirected so that it can be drained, and UseShellExecute must be false
            // for redirection to work.
            var psi = new ProcessStartInfo("pkexec")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            psi.ArgumentList.Add("apt-get");
            psi.ArgumentList.Add("install");
            psi.ArgumentList.Add("-y");
            // --allow-downgrades lets apt-get install a package whose version is lower than the
            // installed one.
            psi.ArgumentList.Add("--allow-downgrades");
            psi.ArgumentList.Add(debPath);

            using var process = Process.Start(psi);
            if (process == null)
                return false;

            // Both pipes are read at the same time, so a child that fills one pipe buffer cannot
            // block while the wait is running.
            var stdOutTask = process.StandardOutput.ReadToEndAsync(cancellationToken);
            var stdErrTask = process.StandardError.ReadToEndAsync(cancellationToken);

            await process.WaitForExitAsync(cancellationToken);
            await Task.WhenAll(stdOutTask, stdErrTask);

            // A non-zero exit code, which includes a pkexec authorization failure, counts as an
            // install failure.
            return process.ExitCode == 0;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// An unset or empty XDG_CACHE_HOME falls back to .cache in the user profile, giving, for
    /// example, ~/.cache/sollatro/update.
    /// </summary>
    private static string GetCacheDir()
    {
        var xdg = Environment.GetEnvironmentVariable("XDG_CACHE_HOME");
        if (string.IsNullOrEmpty(xdg))
        {
            xdg = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cache");
        }

        return Path.Combine(xdg, "sollatro", "update");
    }
}
