namespace SollaTro.Core.Entity.Machine;

/// <summary>
/// Billing summary returned when a machine is shut down.
/// </summary>
public class ShutdownEntity
{
    public long MachineId { get; set; }

    public string BillingCode { get; set; }

    public string BillingId { get; set; }

    /// <summary>
    /// Talbemex points and bonus points are billed separately.
    /// </summary>
    public decimal BillingTalbemexPoint { get; set; }

    public decimal BillingBonusPoint { get; set; }

    public DateTime BillingStartTime { get; set; }

    public DateTime BillingEndTime { get; set; }
}
