namespace SollaTro.Core.Entity.Requests
{
    /// <summary>
    /// Saves the in-app bell notification options, the same flags BellNotificationSettingsEntity reads back.
    /// </summary>
    public class NotificationSettingsModifyRequest : BaseRequest
    {
        public bool Email { get; set; }
        public bool Push { get; set; }
        public bool BootSuccess { get; set; }
        public bool Recharge { get; set; }
        public bool BalanceChange { get; set; }
        public bool Promotion { get; set; }
        public bool Advertisement { get; set; }
    }
}
