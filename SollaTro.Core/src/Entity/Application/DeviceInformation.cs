/*
 * Holds five string values about a requesting device: its source, time zone, resolution, OS and
 * app version.
 */
namespace SollaTro.Core.Entity.Application;

public class DeviceInformation
{
    public string sourceRequest { get; set; }
    public string timeZone { get; set; }
    public string resolutionDevice { get; set; }
    public string os { get; set; }
    public string appVersion { get; set; }
}
