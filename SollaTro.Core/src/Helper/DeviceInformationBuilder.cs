/*
 * Assembles a JSON description of the running device (app version, UTC offset, screen resolution
 * and OS name), with the source fixed to "APP", and caches the serialised text for the rest of the
 * process. Each value comes from a separate helper; the version, offset and resolution helpers
 * trap their own exceptions and fall back to an empty string, so one unreadable value does not
 * stop the payload. Resolution is read through user32 on Windows and from the kernel's DRM
 * connectors on Linux, and is empty on other platforms.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using SollaTro.Core.Entity.Application;
using Newtonsoft.Json;

namespace SollaTro.Core.Helper;

/// <summary>
/// Builds the canonical device context payload for v2 login/device-limit requests.
/// </summary>
public static class DeviceInformationBuilder
{
    /// <summary>
    /// Mode index that asks EnumDisplaySettings for the display's current settings rather than a
    /// listed mode.
    /// </summary>
    private const int EnumCurrentSettings = -1;

    /// <summary>
    /// Managed copy of the display variant of the Win32 DEVMODE structure; the marshaller lays
    /// fields out in declaration order, so the order and the 32-character string sizes must match
    /// the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    private struct DevMode
    {
        private const int DeviceNameChars = 32;
        private const int FormNameChars = 32;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = DeviceNameChars)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = FormNameChars)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
    }

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern bool EnumDisplaySettings(
        string? deviceName,
        int modeNum,
        ref DevMode devMode);

    [DllImport("user32.dll")]
    private static extern int GetSystemMetrics(int index);

    /// <summary>
    /// Set by the first Build and returned unchanged afterwards, so values such as the UTC offset
    /// are not refreshed later in the process.
    /// </summary>
    private static string? _cached;

    public static string Build()
    {
        if (_cached != null)
            return _cached;

        var payload = new DeviceInformation
        {
            sourceRequest = "APP",
            appVersion = AppVersion(),
            timeZone = TimeZone(),
            resolutionDevice = Resolution(),
            os = OperatingSystemName()
        };
        var json = JsonConvert.SerializeObject(payload);
        _cached = json;
        return json;
    }

    private static string AppVersion()
    {
        try
        {
            return Assembly.GetEntryAssembly()?.GetName().Version?.ToString()
                ?? Assembly.GetExecutingAssembly().GetName().Version?.ToString()
                ?? string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    private static string TimeZone()
    {
        try
        {
            // Example: +5:30 gives "+5:30", -3:30 gives "-3:30" because minutes use their absolute
            // value, zero gives "0", and minutes are not padded, so +5:05 gives "+5:5".
            var offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
            var hours = offset.Hours > 0 ? $"+{offset.Hours}" : offset.Hours.ToString();
            var minutes = Math.Abs(offset.Minutes);
            if (minutes > 0)
                hours += $":{minutes}";
            return hours;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    private static string Resolution()
    {
        try
        {
            if (OperatingSystem.IsWindows())
                return WindowsResolution();
            if (OperatingSystem.IsLinux())
                return LinuxResolution();
        }
        catch (Exception)
        {
            // Resolution is optional for device registration.
        }

        return string.Empty;
    }

    private static string WindowsResolution()
    {
        // dmSize must carry the managed struct size before the call, telling the API how much of
        // the structure it may fill.
        var devMode = new DevMode
        {
            dmSize = (short)Marshal.SizeOf<DevMode>()
        };
        if (EnumDisplaySettings(null, EnumCurrentSettings, ref devMode)
            && devMode.dmPelsWidth > 0
            && devMode.dmPelsHeight > 0)
        {
            return $"{devMode.dmPelsWidth}x{devMode.dmPelsHeight}";
        }

        // Falls back to the primary screen's metrics when the current mode cannot be read or
        // reports a zero size.
        var width = GetSystemMetrics(0); // SM_CXSCREEN
        var height = GetSystemMetrics(1); // SM_CYSCREEN
        return width > 0 && height > 0 ? $"{width}x{height}" : string.Empty;
    }

    private static string LinuxResolution()
    {
        var drmRoot = "/sys/class/drm";
        if (!Directory.Exists(drmRoot))
            return string.Empty;

        foreach (var connectorPath in Directory.EnumerateDirectories(drmRoot))
        {
            var statusPath = Path.Combine(connectorPath, "status");
            // Connectors whose status reads anything but connected are skipped; a connector
            // without a status file is still checked.
            if (File.Exists(statusPath)
                && !File.ReadAllText(statusPath).Trim().Equals("connected", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            var modesPath = Path.Combine(connectorPath, "modes");
            if (!File.Exists(modesPath))
                continue;

            // Takes the first mode line containing an x, such as 1920x1080; the first connector
            // that has one decides the result.
            var firstMode = File.ReadLines(modesPath).FirstOrDefault(value =>
                value.Contains('x', StringComparison.Ordinal));
            if (!string.IsNullOrWhiteSpace(firstMode))
                return firstMode.Trim();
        }

        return string.Empty;
    }

    private static string OperatingSystemName()
    {
        if (OperatingSystem.IsWindows())
        {
            try
            {
                using var searcher = new ManagementObjectSearcher(
                    "SELECT Caption FROM Win32_OperatingSystem");
                // Returns the first non-blank caption; an empty result or a WMI failure falls
                // through to the runtime description.
                foreach (var item in searcher.Get())
                {
                    var caption = item["Caption"]?.ToString()?.Trim();
                    if (!string.IsNullOrWhiteSpace(caption))
                        return caption;
                }
            }
            catch (Exception)
            {
                // Fall back to the portable .NET runtime description below.
            }
        }

        return System.Runtime.InteropServices.RuntimeInformation.OSDescription.Trim();
    }
}
