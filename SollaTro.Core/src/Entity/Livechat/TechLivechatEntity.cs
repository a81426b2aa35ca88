/*
 * TechLivechatEntity is one chat line with user and tech names, nullable IsUser and IsTech flags,
 * a Type code and an optional time. TicketLiveChatEntity pairs a nullable id with a ticket_id.
 */
using System.Text.Json.Serialization;

namespace SollaTro.Core.Entity.Livechat;

public class TechLivechatEntity
{
    public int Id { get; set; }

    public string UserName { get; set; }

    public string TechName { get; set; }

    public bool? IsUser { get; set; }

    public bool? IsTech { get; set; }

    public string Content { get; set; }

    public int Type { get; set; }

    public DateTime? CreatedAt { get; set; }
}

public class TicketLiveChatEntity
{
    public int? id { get; set; }

    public int? ticket_id { get; set; }
}
