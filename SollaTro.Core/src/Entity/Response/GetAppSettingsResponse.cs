/*
 * A response type that adds a SettingsEntity payload in Data to BaseResponse's members.
 */
using SollaTro.Core.Entity.Settings;

namespace SollaTro.Core.Entity.Response
{
    public class GetAppSettingsResponse : BaseResponse
    {
        public SettingsEntity Data { get; set; }
    }
}
