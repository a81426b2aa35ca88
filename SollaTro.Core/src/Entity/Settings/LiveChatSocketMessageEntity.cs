/*
 * Carries a msg string together with an email string.
 */
using System.Text.Json.Serialization;

namespace SollaTro.Core.Entity.Settings;

public class LiveChatSocketMessageEntity
{
    public string msg { get; set; }

    public string email { get; set; }
}
