/*
 * Groups MachineStatus values into named static arrays, one array for each machine condition or
 * action name, and nothing else is computed here. The sets overlap heavily. RUNNING alone fills
 * the connect, shutdown, restart, reset, scheduler, disconnect-internet and process-monitor sets.
 * OFF and OFF_FOR_CLONE together form both IsShuttingDown and CanSnapshot. Each array is built
 * once, when the class is first initialized.
 */
using SollaTro.Core.Enums.Rental;

namespace SollaTro.Core.Entity.Machine;

public static class MachineConditions
{
    public static MachineStatus[] IsCreatingStatus = [MachineStatus.CREATING];

    public static MachineStatus[] IsStartingStatus = [MachineStatus.STARTING];

    /// <summary>
    /// A machine in RESET also appears in CanReportIssuesStatus, ShowReportIssuesLongProcessing,
    /// ShowTypeRentalPayAsYouGo and ShowShadowBackground, but in none of the RUNNING-only sets.
    /// </summary>
    public static MachineStatus[] IsProcessingStatus =
        [MachineStatus.PROCESSING, MachineStatus.RESET, MachineStatus.RESTARTING];

    /// <summary>
    /// SAVED is in this set and also in IsSaved, CanRemoveStatus and CanChangeServicePackageStatus.
    /// OFF_FOR_CLONE is left out of the service-package set.
    /// </summary>
    public static MachineStatus[] CanBootingStatus =
        [MachineStatus.OFF, MachineStatus.OFF_FOR_CLONE, MachineStatus.SAVED];

    public static MachineStatus[] IsShuttingDown = [MachineStatus.OFF, MachineStatus.OFF_FOR_CLONE];

    public static MachineStatus[] IsSaved = [MachineStatus.SAVED];

    public static MachineStatus[] CanSchedulerStatus = [MachineStatus.RUNNING];

    public static MachineStatus[] CanConnectStatus = [MachineStatus.RUNNING];

    public static MachineStatus[] CanShutdownStatus = [MachineStatus.RUNNING];

    public static MachineStatus[] CanRestartStatus = [MachineStatus.RUNNING];

    public static MachineStatus[] CanResetStatus = [MachineStatus.RUNNING];

    public static MachineStatus[] CanRemoveStatus = [MachineStatus.SAVED, MachineStatus.ERROR];

    public static MachineStatus[] CanChangeServicePackageStatus = [MachineStatus.OFF, MachineStatus.SAVED];

    public static MachineStatus[] CanFixedRentalStatus =
    [
        MachineStatus.OFF,
        MachineStatus.OFF_FOR_CLONE,
        MachineStatus.PROCESSING,
        MachineStatus.RUNNING,
        MachineStatus.SAVED
    ];

    public static MachineStatus[] CanSnapshot = [MachineStatus.OFF, MachineStatus.OFF_FOR_CLONE];

    public static MachineStatus[] CanReportIssuesStatus =
    [
        MachineStatus.RUNNING,
        MachineStatus.CREATING,
        MachineStatus.RESTARTING,
        MachineStatus.RESET
    ];

    /// <summary>
    /// This set equals CanReportIssuesStatus with RUNNING removed.
    /// </summary>
    public static MachineStatus[] ShowReportIssuesLongProcessing =
    [
        MachineStatus.CREATING,
        MachineStatus.RESTARTING,
        MachineStatus.RESET
    ];

    public static MachineStatus[] CanDisconnectInternetStatus = [MachineStatus.RUNNING];

    public static MachineStatus[] CanMonitorProcessStatus = [MachineStatus.RUNNING];

    public static MachineStatus[] IsErrorStatus = [MachineStatus.ERROR];

    public static MachineStatus[] ShowTypeRentalPayAsYouGo =
    [
        MachineStatus.RUNNING,
        MachineStatus.RESET,
        MachineStatus.RESTARTING
    ];

    /// <summary>
    /// This is the widest set, with seven statuses, and the only one that contains SHUTTING_DOWN.
    /// </summary>
    public static MachineStatus[] ShowShadowBackground =
    [
        MachineStatus.RUNNING,
        MachineStatus.STARTING,
        MachineStatus.RESET,
        MachineStatus.RESTARTING,
        MachineStatus.SHUTTING_DOWN,
        MachineStatus.CREATING,
        MachineStatus.PROCESSING
    ];
}
