using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SollaTro.App.Services;

    public static class SessionEnvironment
    {
        // The environment as the session had it before the Linux re-exec. Helper
        // processes inherit the current environment, so every launch path that
        // leaves the app applies this copy.
        internal const string OriginalEnvVariable = "TALBEMEX_ORIG_ENV";
        internal const string ReexecMarker = "TALBEMEX_LINUX_WEBVIEW_ENV_FIXED";
        /// <summary>
        /// WAYLAND_DISPLAY values with this prefix are dropped at capture, so children never get
        /// them.
        /// </summary>
        const string FakeWaylandDisplayPrefix = "/proc/fake-display";

        // Toolkit selection only. PATH, HOME and the bus addresses are not
        // overridden, so the file manager and URL helpers still resolve.
        static readonly string[] TrackedVariables =
        [
            "WAYLAND_DISPLAY",
            "GDK_BACKEND",
            "WEBKIT_DISABLE_COMPOSITING_MODE"
        ];

        /// <summary>
        /// Holds null for variables the session lacked; ApplyTo removes those from a child.
        /// </summary>
        static readonly Dictionary<string, string?> Original = new(StringComparer.Ordinal);

        public static void Capture()
        {
            if (!OperatingSystem.IsLinux())
                return;
            // After a re-exec the recorded values take priority over the current ones, which the
            // re-exec may have changed.
            var serialized = Environment.GetEnvironmentVariable(OriginalEnvVariable);
            var recorded = ParseOriginalEnvVariable(serialized);
            foreach (var name in TrackedVariables)
            {
                var value = recorded.TryGetValue(name, out var originalValue)
                    ? originalValue
                    : serialized is null ? Environment.GetEnvironmentVariable(name) : null;
                // A fake Wayland display path is not the session's own.
                if (name == "WAYLAND_DISPLAY" && value?.StartsWith(FakeWaylandDisplayPrefix, StringComparison.Ordinal) == true)
                    value = null;
                // Every tracked name is stored, even as null, so ApplyTo knows to remove it.
                Original[name] = value;
            }
        }

        static Dictionary<string, string> ParseOriginalEnvVariable(string? serialized)
        {
            var values = new Dictionary<string, string>(StringComparer.Ordinal);
            if (string.IsNullOrEmpty(serialized))
                return values;
            // Format is one "NAME=value" per line; lines with no '=' or a leading '=' are skipped,
            // e.g. "GDK_BACKEND=x11" maps GDK_BACKEND to "x11".
            foreach (var line in serialized.Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = line.IndexOf('=');
                // Only the first '=' splits, so the value may itself contain '='.
                if (separator > 0)
                    values[line[..separator]] = line[(separator + 1)..];
            }

            return values;
        }

        internal static string SerializeOriginal()
        {
            var lines = new List<string>(TrackedVariables.Length);
            foreach (var name in TrackedVariables)
            {
                // Null values are left out; after a re-exec a missing name is read back as absent
                // rather than from the live value.
                if (Original.TryGetValue(name, out var value) && value is not null)
                    lines.Add(name + "=" + value);
            }

            return string.Join('\n', lines);
        }

        /// <summary>
        /// Align a child's environment with the original session. Tracked variables
        /// the session never had are removed, and the two private marker variables
        /// are never inherited by a child.
        /// </summary>
        public static void ApplyTo(System.Diagnostics.ProcessStartInfo psi)
        {
            // With shell execute the Environment collection is not applied to the child, so it is
            // left untouched.
            if (!OperatingSystem.IsLinux() || psi.UseShellExecute)
                return;
            foreach (var name in TrackedVariables)
            {
                // Names never captured, for example when Capture did not run, keep the inherited
                // value.
                if (!Original.TryGetValue(name, out var value))
                    continue;
                if (value is null)
                    psi.Environment.Remove(name);
                else
                    psi.Environment[name] = value;
            }

            // Never hand the private variables to helpers.
            psi.Environment.Remove(OriginalEnvVariable);
            // Stops a child of the same app from thinking it was already re-executed.
            psi.Environment.Remove(ReexecMarker);
        }
    }
