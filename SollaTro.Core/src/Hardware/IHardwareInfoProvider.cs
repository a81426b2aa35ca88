/*
 * Read-only queries for drives, network adapters, processors, OS details and video controllers,
 * plus a separate source of installed application names.
 */
using SollaTro.Core.Hardware.Models;

namespace SollaTro.Core.Hardware;

/// <summary>
/// Platform-neutral contract for the in-app System Monitor.
/// </summary>
public interface IHardwareInfoProvider
{
    IReadOnlyList<HardDriveInfo> GetHardDrives();
    IReadOnlyList<NetworkAdapterInfo> GetNetworkAdapters();
    IReadOnlyList<ProcessorInfo> GetProcessors();
    /// <summary>
    /// Returns one object, unlike the members that return lists.
    /// </summary>
    OperatingSystemInfo GetOperatingSystemInfo();
    IReadOnlyList<VideoControllerInfo> GetVideoControllers();
}

public interface IInstalledAppsProvider
{
    IReadOnlyList<string> GetInstalledAppNames();
}
