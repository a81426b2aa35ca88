/*
 * Contract for viewing notifications and marking all of them read. Both calls return an
 * ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface INotificationsManager
{
    ExecutionResult NotificationsView(NotificationsViewRequest request);
    public ExecutionResult NotificationsMarkAllRead(
      NotificationsMarkAllReadRequest request);
}
