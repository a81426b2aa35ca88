/*
 * Turns each desktop realtime event into messages sent on the given messenger. Change-only events
 * become messages with no data, while machine, server, transfer and disk events pass their values
 * along. A machine status event always sends a progress message and can add up to two more.
 */
using SollaTro.App.Messaging;
using SollaTro.Core.Realtime;
using CommunityToolkit.Mvvm.Messaging;

namespace SollaTro.App.Services.Realtime;

internal static class DesktopRealtimeMessengerBridge
{
    /// <summary>
    /// Messages go out in the order the code reaches them, so receivers of a machine event see the
    /// progress update before any full, busy or list-changed message.
    /// </summary>
    public static void Dispatch(DesktopRealtimeEvent ev, IMessenger messenger)
    {
        // Event types not listed here are dropped without a message.
        switch (ev)
        {
            // Only the event type matters for these cases, and none of the event's fields reach
            // the message.
            case DesktopBalanceChangedEvent:
                messenger.Send(new UserBalanceChangedMessage());
                break;
            case DesktopNotificationChangedEvent:
                messenger.Send(new UserNotificationsChangedMessage());
                break;
            case DesktopMachineStatusChangedEvent machine:
                // Status is cast between two enum types by numeric value, so both enums must keep
                // matching underlying numbers.
                messenger.Send(new MachineImageProgressMessage(
                    machine.MachineId,
                    (SollaTro.Core.Enums.Rental.MachineStatus)machine.Status,
                    machine.Online,
                    machine.LoadingProgress,
                    machine.VhdxTransferring,
                    machine.At));
                // Reason is matched exactly and case-sensitively. Any other value sends only the
                // progress message above.
                if (string.Equals(machine.Reason, "SERVER_FULL", StringComparison.Ordinal))
                    messenger.Send(new MachinePackageFullMessage(machine.MachineId));
                else if (string.Equals(machine.Reason, "FIXED_MAC_BUSY", StringComparison.Ordinal))
                    messenger.Send(new MachineFixedMacBusyMessage(machine.MachineId));
                // A disposed machine also needs the list reloaded, on top of the progress update
                // sent above.
                if (machine.Status == TalbeMex.Core.MachineStatus.DISPOSED)
                    messenger.Send(new MachineListChangedMessage());
                break;
            case DesktopBannerUpdatedEvent:
                messenger.Send(new DashboardBannerUpdatedMessage());
                break;
            // The server collection is handed to the message unchanged.
            case DesktopServerReportEvent report:
                messenger.Send(new DashboardServerStatusMessage(report.Servers));
                break;
            case DesktopTransferProgressEvent transfer:
                messenger.Send(new TransferWithImageProgressMessage(transfer.Progress));
                break;
            case DesktopDiskSyncProgressEvent diskProgress:
                messenger.Send(new UserDiskSyncProgressMessage(diskProgress.Progress));
                break;
        }
    }
}
