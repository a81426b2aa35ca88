/*
 * Empty BaseRequest subtype for marking every notification as read.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class NotificationsMarkAllReadRequest : BaseRequest { }
}
