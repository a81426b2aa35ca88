/*
 * Response wrapping the email notification settings entity in Data.
 */
using SollaTro.Core.Entity.Settings;

namespace SollaTro.Core.Entity.Response;

public class EmailSettingsViewResponse : BaseResponse
{
    public EmailNotificationSettingsEntity Data { get; set; }
}
