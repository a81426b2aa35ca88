/*
 * A request type holding four boolean settings flags to update, on top of BaseRequest's members.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class UpdateAppSettingsRequest : BaseRequest
    {
        public bool StartupWithWindows { get; set; }
        public bool GetNewVersion { get; set; }
        public bool NotificationWhenAllTaskCompleted { get; set; }
        public bool ReadedInformationUpload { get; set; }
    }
}
