/*
 * Profile fields to change; all are nullable, and Birthday is a long number rather than a
 * DateTime.
 */
using SollaTro.Core.Enums.User;


namespace SollaTro.Core.Entity.Requests
{
    public class ProfileSettingsModifyRequest : BaseRequest
    {
        public string? FullName { get; set; }

        public string? Phone { get; set; }

        public long? Birthday { get; set; }

        public UserGender? Gender { get; set; }

        public string? ProfilePhoto { get; set; }
    }
}
