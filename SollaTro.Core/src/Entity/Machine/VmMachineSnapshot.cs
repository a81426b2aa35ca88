/*
 * Describes one VM snapshot: its VhdxPath and image name, a SnapshotStatus with loading progress,
 * removal and deletion flags, audit stamps, and the computer name, IP and MAC address.
 */
using SollaTro.Core.Enums.Machine;

namespace SollaTro.Core.Entity.Machine;

public class VmMachineSnapshot
{
    public int Id { get; set; }
    public int VmMachineId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string VhdxPath { get; set; }
    public SnapshotStatus Status { get; set; }
    public decimal LoadingProgress { get; set; }
    public bool VhdxRemoved { get; set; }
    public bool Deleted { get; set; }
    public DateTime? CreatedAt { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? LastModifiedAt { get; set; }
    public string LastModifiedBy { get; set; }
    public string ImageName { get; set; }
    public string ComputerName { get; set; }
    public string IpAddress { get; set; }
    public string MacAddress { get; set; }

    /// <summary>
    /// True only when Status is CREATING; every other SnapshotStatus gives false.
    /// </summary>
    public bool IsCreating => Status == SnapshotStatus.CREATING;

    /// <summary>
    /// The test is strictly greater than zero, so a progress of 0 reads false, 0.5 reads true, and
    /// negative values read false.
    /// </summary>
    public bool HavePercentProgress => LoadingProgress > 0;
}
