using SollaTro.Core.Dto.Rental;
using SollaTro.Core.Enums.Notifications;

namespace SollaTro.App.ViewModels.Main.Notification;

/// <summary>
/// One row of the notifications popover over a NotificationDto: its text (ContentShow), read state
/// and which actions it offers. Open goes to the section the notification is about; a
/// package-available notice is accepted (go rent) or declined.
/// </summary>
public sealed class NotificationItemViewModel(NotificationDto dto)
{
    public NotificationDto Dto { get; } = dto;
    public int Id => Dto.Id;
    public NotificationId NotificationId => Dto.NotificationId;
    public string Message => Dto.ContentShow;
    public DateTime CreatedAt => Dto.CreatedAt;
    public bool IsRead => Dto.Read;
    public bool CanAccept => NotificationId == NotificationId.PACKAGE_AVAILABLE && !IsRead;
    public bool CanDecline => CanAccept;
    public bool CanOpen => !CanAccept && TargetMenuKey is not null;

    /// <summary>Menu key of the section this notification leads to, or null.</summary>
    public string? TargetMenuKey =>
        !string.IsNullOrEmpty(Dto.TransactionCode) ? "recharge"
        : !string.IsNullOrEmpty(Dto.BillingCode) ? "billing"
        : NotificationId switch
        {
            NotificationId.PROMOTION => "promotion",
            NotificationId.TRANSACTION => "recharge",
            NotificationId.BILLING_SHUTDOWN or NotificationId.MACHINE_IS_RUNNING
                or NotificationId.PACKAGE_AVAILABLE or NotificationId.CREATED_FIXED_RENTAL => "machines",
            _ => null,
        };
}
