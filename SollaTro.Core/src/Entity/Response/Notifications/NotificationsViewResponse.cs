/*
 * Response whose Data nests another Data, a list of notification DTOs, giving one extra level of
 * wrapping.
 */
using SollaTro.Core.Dto.Rental;

namespace SollaTro.Core.Entity.Response.Notifications;

public class NotificationsViewResponse : BaseResponse
{
    public NotificationsViewResponseData Data { get; set; }
}

public class NotificationsViewResponseData
{
    public List<NotificationDto> Data { get; set; }
}
