/*
 * Carries a saved account record: credentials, access and refresh tokens with an optional expiry,
 * a transfer server type and a free-form Json payload. TypeSave defaults to "[INFO]".
 */
using System;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Core.Sync.Model
{
    public class InfoObject
    {
        public string TypeSave { get; set; } = "[INFO]";
        public string? UserId { get; set; }
        public string? Username { get; set; }
        public string? Password { get; set; }
        public string? Token { get; set; }
        public string? RefreshToken { get; set; }
        public DateTimeOffset? AccessExpiresAt { get; set; }
        public EnumTranferServerType TranferType { get; set; }
        public string? Json { get; set; }
    }
}
