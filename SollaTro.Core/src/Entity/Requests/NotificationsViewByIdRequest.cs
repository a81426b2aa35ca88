/*
 * Derives from BasePagination, not BaseRequest, and adds an optional notification id.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class NotificationsViewByIdRequest : BasePagination { public long? Id { get; set; } }
}
