/*
 * Response adding no fields to BaseResponse.
 */
namespace SollaTro.Core.Entity.Response.Notifications;

public class NotificationsMarkAllReadResponse : BaseResponse
{

}
