/*
 * FileLiveChatEntity describes a file by id, name and content type. LiveChatEntity describes a
 * chat friend entry with ids, names, an unread count, an online flag, a state and optional group
 * ids.
 */
using System.Text.Json.Serialization;

namespace SollaTro.Core.Entity.Livechat;

public class FileLiveChatEntity
{
    public string id { get; set; }

    public string name { get; set; }

    public string contentType { get; set; }
}

public class LiveChatEntity
{
    public int? friendUserId { get; set; }

    public int? friendTenantId { get; set; }

    public string friendUserName { get; set; }

    public string friendFullName { get; set; }

    public string friendTenancyName { get; set; }

    public string friendProfilePictureId { get; set; }

    /// <summary>
    /// The ids and state are nullable and stay null when absent, but unreadMessageCount and
    /// isOnline default to 0 and false.
    /// </summary>
    public int unreadMessageCount { get; set; }

    public bool isOnline { get; set; }
    
    public int? state { get; set; }

    public int? friendGroupTenantId { get; set; }

    public int? friendGroupId { get; set; }
}
