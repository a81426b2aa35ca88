namespace SollaTro.Core.Entity.Requests
{
    /// <summary>
    /// Marks the status of one notification, chosen by integer id.
    /// </summary>
    public class NotificationsMarkStatusRequest : BaseRequest
    {
        public int Id { get; set; }
    }
}
