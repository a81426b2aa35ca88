/*
 * Response wrapping the bell notification settings entity in Data.
 */
using SollaTro.Core.Entity.Settings;

namespace SollaTro.Core.Entity.Response;

public class NotificationSettingsViewResponse: BaseResponse
{
    public BellNotificationSettingsEntity Data { get; set; }
}
