namespace TalbeMex.Core;

/// <summary>
/// What a bell notification is about.
/// </summary>
public enum BellNotificationKind
{
    Recharge,
    MachineIsRunning,
    BillingShutdown,
    CreatedFixedRental,
}
