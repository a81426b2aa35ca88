/*
 * Reveals a folder, or a file inside it, in the platform's file manager. Plan turns the inputs
 * into a FolderRevealPlan using existence checks that callers can swap, and it starts nothing.
 * TryOpen passes that plan to Launch. Launch builds one command on Windows or macOS. On any other
 * system it builds a list of commands and tries them in order until one counts as started. Every
 * command goes through Start, which first aligns its environment with SessionEnvironment.ApplyTo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace SollaTro.App.Services;

    public static class LocalFolderReveal
    {
        /// <summary>Result → true when the folder manager was handed the path.</summary>
        public static bool TryOpen(string destinationFolder, string? itemName, bool isFolder)
        {
            // A null plan comes from a blank, unresolvable or missing folder; nothing is launched
            // and the result is false.
            if (Plan(destinationFolder, itemName, isFolder) is not { } plan)
                return false;
            return Launch(plan);
        }

        /// <summary>Pure decision, so path resolution and fallbacks are testable without a file manager.</summary>
        public static FolderRevealPlan? Plan(
            string destinationFolder, string? itemName, bool isFolder,
            Func<string, bool>? directoryExists = null, Func<string, bool>? fileExists = null)
        {
            if (string.IsNullOrWhiteSpace(destinationFolder))
                return null;
            directoryExists ??= Directory.Exists;
            fileExists ??= File.Exists;

            string folder;
            try
            {
                // Trimming and then resolving gives an absolute folder; any exception from an
                // invalid path makes the whole plan null.
                folder = Path.GetFullPath(destinationFolder.Trim());
            }
            catch (Exception)
            {
                return null;
            }

            // A named folder item opens that subfolder itself when it exists; otherwise control
            // falls to the parent-folder fallback at the end.
            if (isFolder && !string.IsNullOrWhiteSpace(itemName))
            {
                var target = CombineSafe(folder, itemName!);
                if (target != null && directoryExists(target))
                    return new FolderRevealPlan(FolderRevealKind.OpenFolder, target, null);
            }
            else if (!isFolder && !string.IsNullOrWhiteSpace(itemName))
            {
                var target = CombineSafe(folder, itemName!);
                // Example: with folder "/data/out", item "a.txt" and isFolder false, target is
                // "/data/out/a.txt". If that file exists and "/data/out" exists, the plan is
                // SelectItem with Folder "/data/out" and ItemPath set to the target.
                if (target != null && fileExists(target))
                {
                    // When the file exists but its folder check fails, the result is null at once;
                    // the later checks are skipped.
                    return directoryExists(folder)
                        ? new FolderRevealPlan(FolderRevealKind.SelectItem, folder, target)
                        : null;
                }

                // An item passed as a file that turns out to be a directory is opened like a
                // folder item.
                if (target != null && directoryExists(target))
                    return new FolderRevealPlan(FolderRevealKind.OpenFolder, target, null);
            }

            // Every other case ends here, including a blank item name or an item that does not
            // exist: the folder opens if it exists, otherwise the result is null.
            return directoryExists(folder)
                ? new FolderRevealPlan(FolderRevealKind.OpenFolder, folder, null)
                : null;
        }

        /// <summary>
        /// Returns null when combining or resolving throws, and the callers treat that like an item
        /// that does not exist.
        /// </summary>
        static string? CombineSafe(string folder, string itemName)
        {
            try
            {
                return Path.GetFullPath(Path.Combine(folder, itemName));
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static ProcessStartInfo WindowsStartInfo(FolderRevealPlan plan)
        {
            // Explorer gets one argument string, so the path is wrapped in quotes here; a
            // SelectItem plan without an ItemPath opens the folder instead.
            var arguments = plan.Kind == FolderRevealKind.SelectItem && !string.IsNullOrEmpty(plan.ItemPath)
                ? "/select,\"" + plan.ItemPath + "\""
                : "\"" + plan.Folder + "\"";
            return new ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = arguments,
                UseShellExecute = false
            };
        }

        internal static ProcessStartInfo MacStartInfo(FolderRevealPlan plan)
        {
            // ArgumentList passes each value as its own argument, so paths need no quoting; "-R"
            // reveals the item instead of opening it.
            var psi = new ProcessStartInfo("open") { UseShellExecute = false };
            if (plan.Kind == FolderRevealKind.SelectItem && !string.IsNullOrEmpty(plan.ItemPath))
            {
                psi.ArgumentList.Add("-R");
                psi.ArgumentList.Add(plan.ItemPath);
            }
            else
            {
                psi.ArgumentList.Add(plan.Folder);
            }

            return psi;
        }

        /// <summary>The D-Bus ShowItems call first, so a file manager that supports it selects
        /// the item; xdg-open and then gio open the folder.</summary>
        internal static List<ProcessStartInfo> LinuxStartInfos(FolderRevealPlan plan)
        {
            var list = new List<ProcessStartInfo>(3);
            // ShowItems takes an array of file URIs and a startup id; the trailing "string:" sends
            // an empty startup id.
            if (plan.Kind == FolderRevealKind.SelectItem && !string.IsNullOrEmpty(plan.ItemPath))
            {
                var select = new ProcessStartInfo("dbus-send") { UseShellExecute = false };
                select.ArgumentList.Add("--session");
                select.ArgumentList.Add("--dest=org.freedesktop.FileManager1");
                select.ArgumentList.Add("--type=method_call");
                select.ArgumentList.Add("/org/freedesktop/FileManager1");
                select.ArgumentList.Add("org.freedesktop.FileManager1.ShowItems");
                select.ArgumentList.Add("array:string:\"" + ToFileUri(plan.ItemPath) + "\"");
                select.ArgumentList.Add("string:");
                list.Add(select);
            }

            // The folder openers are added for every plan, so a SelectItem plan still opens its
            // folder when the D-Bus call fails.
            var xdg = new ProcessStartInfo("xdg-open") { UseShellExecute = false };
            xdg.ArgumentList.Add(plan.Folder);
            list.Add(xdg);

            var gio = new ProcessStartInfo("gio") { UseShellExecute = false };
            gio.ArgumentList.Add("open");
            gio.ArgumentList.Add(plan.Folder);
            list.Add(gio);
            return list;
        }

        internal static string ToFileUri(string path)
        {
            return new Uri(Path.GetFullPath(path)).AbsoluteUri;
        }

        static bool Launch(FolderRevealPlan plan)
        {
            if (OperatingSystem.IsWindows())
                return Start(WindowsStartInfo(plan), false);
            if (OperatingSystem.IsMacOS())
                return Start(MacStartInfo(plan), false);
            // Only dbus-send is waited on, because its exit code tells whether a file manager took
            // the call. The openers count as done once started, so gio runs only when xdg-open
            // cannot be started.
            foreach (var psi in LinuxStartInfos(plan))
            {
                var waitForExit = psi.FileName == "dbus-send";
                if (Start(psi, waitForExit))
                    return true;
            }

            return false;
        }

        static bool Start(ProcessStartInfo psi, bool waitForExit)
        {
            SessionEnvironment.ApplyTo(psi);
            try
            {
                using var process = Process.Start(psi);
                if (process is null)
                    return false;
                if (!waitForExit)
                    return true;
                // A process still running after 2 seconds counts as failed, so the next command
                // runs; that process is not killed.
                if (!process.WaitForExit(2000))
                    return false;
                return process.ExitCode == 0;
            }
            catch (Exception)
            {
                // A missing executable throws here, and the false result makes Launch move on to
                // the next command.
                return false;
            }
        }
    }
