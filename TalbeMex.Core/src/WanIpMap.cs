namespace TalbeMex.Core;

/// <summary>Per-machine WAN NAT rule (1:1 external public IP ↔ LAN machine IP for RDP/SSH).</summary>
/// <remarks>
/// Maps to SQL table <c>dbo.WanIpMap</c> (see <c>columns_structure_last/machine_ip_assignment_migration.sql</c>).
/// </remarks>
public sealed class WanIpMap
{
    public string LocalIpAddress { get; set; } = string.Empty;
    public string PublicIpAddress { get; set; } = string.Empty;
    /// <summary>
    /// Both ports forward from PublicIpAddress to LocalIpAddress, one mapping row per machine.
    /// </summary>
    public int RdpPort { get; set; }
    public int SshPort { get; set; }
    public bool Deleted { get; set; }
}
