namespace SollaTro.Core.Entity.Requests
{
    /// <summary>
    /// Empty BaseRequest subtype for the notification remove status action.
    /// </summary>
    public class NotificationsRemoveStatusRequest : BaseRequest { }
}
