/*
 * Opens a URL in a browser by trying launchers in turn and stopping at the first one that starts.
 */
using System;
using System.Diagnostics;
using SollaTro.Core.Common;

namespace SollaTro.App.Services;

    public static class UrlLauncher
    {
        public static bool Open(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;

            // Outside Linux the shell's default handler is tried first.
            if (!OperatingSystem.IsLinux())
            {
                if (TryStart(new ProcessStartInfo { FileName = url, UseShellExecute = true }))
                    return true;
            }

            if (OperatingSystem.IsMacOS())
            {
                if (TryStart(new ProcessStartInfo("open") { UseShellExecute = false, ArgumentList = { url } }))
                    return true;
            }

            // Then xdg-open, gio and sensible-browser, in that order.
            string[] handlers = ["xdg-open", "gio", "sensible-browser"];
            // Every platform reaches this loop when the earlier attempts fail; gio needs "open"
            // before the URL, and each handler gets the session environment.
            foreach (var handler in handlers)
            {
                var psi = new ProcessStartInfo(handler) { UseShellExecute = false };
                if (handler == "gio")
                    psi.ArgumentList.Add("open");
                psi.ArgumentList.Add(url);
                SessionEnvironment.ApplyTo(psi);
                // Success means the process started; its exit code is never checked.
                if (TryStart(psi))
                    return true;
            }

            AppLog.Error(typeof(UrlLauncher), "No usable browser launcher for: " + url);
            return false;
        }

        static bool TryStart(ProcessStartInfo psi)
        {
            try
            {
                using var process = Process.Start(psi);
                // A null process, which is possible with shell execution, counts as failure, so
                // the next launcher is tried.
                return process is not null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
