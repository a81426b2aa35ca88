/*
 * One chat message: an int id, nullable sender user and tenant ids, the target user, username,
 * tenant and group ids, a side code, the text and an optional creation time.
 */
using System.Text.Json.Serialization;

namespace SollaTro.Core.Entity.Settings;

public class LiveChatMessageEntity
{
    public int id { get; set; }

    public int? userId { get; set; }

    public int? tenantId { get; set; }

    public int? targetUserId { get; set; }

    public string targetUsername { get; set; }

    public int? targetTenantId { get; set; }

    public int? targetGroupTenantId { get; set; }

    public int? targetGroupId { get; set; }

    public int? side { get; set; }

    public string message { get; set; }

    public DateTime? creationTime { get; set; }
}
