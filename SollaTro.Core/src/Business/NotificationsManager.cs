/*
 * Routes notification viewing, status removal, status marking and mark-all-read requests to a
 * NotificationsService created with the manager. Every method stamps the request with a new
 * CancellationTokenSource and hands it on, returning the service's ExecutionResult directly.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;
using System.Threading;

namespace SollaTro.Core.Business
{
    public class NotificationsManager : INotificationsManager
    {
        /// <summary>
        /// Set only in the constructor; no setter or parameter lets a different service be
        /// supplied.
        /// </summary>
        private INotificationsService notificationsService;
        public NotificationsManager()
        {
            notificationsService = new NotificationsService();
        }
        public ExecutionResult NotificationsView(NotificationsViewRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return notificationsService.NotificationsView(request);
        }
        public ExecutionResult NotificationsRemoveStatus(NotificationsRemoveStatusRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return notificationsService.NotificationsRemoveStatus(request);
        }
        public ExecutionResult NotificationsMarkStatus(NotificationsMarkStatusRequest request)
        {
            request.CancellationToken = new CancellationTokenSource();
            return notificationsService.NotificationsMarkStatus(request);
        }
        public ExecutionResult NotificationsMarkAllRead(NotificationsMarkAllReadRequest request)
        {
            // A null request throws NullReferenceException on this assignment, so the service
            // never receives a null.
            request.CancellationToken = new CancellationTokenSource();
            return notificationsService.NotificationsMarkAllRead(request);
        }
    }
}
