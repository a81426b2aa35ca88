/*
 * Notification operations, each with a dedicated request type: viewing, removing, marking one
 * item's status and marking all as read, all reporting their outcome through ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;


namespace SollaTro.Core.Services.Interface;

public interface INotificationsService
{
    ExecutionResult NotificationsView(NotificationsViewRequest request);
    ExecutionResult NotificationsRemoveStatus(NotificationsRemoveStatusRequest request);
    ExecutionResult NotificationsMarkStatus(NotificationsMarkStatusRequest request);
    ExecutionResult NotificationsMarkAllRead(NotificationsMarkAllReadRequest request);
}
