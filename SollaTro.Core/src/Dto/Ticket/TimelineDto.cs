/*
 * Carries one ticket timeline entry for display. Map flattens a TimelineEntity and its
 * ticketTimeline record into flat fields and builds an avatar request path, and GetTypeText turns
 * the timeline type into a fixed English sentence.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Entity.User;
using SollaTro.Core.Enums.Ticket;

namespace SollaTro.Core.Dto.Ticket;

public class TimelineDto : ObservableObject
{
    public string CreatorFullName { get; set; }
    public string CreatorUsername { get; set; }
    public string CreatorEmail { get; set; }

    public int Id { get; set; }
    public int? TicketId { get; set; }
    public TimelineType TicketTimelineTypeId { get; set; }
    public DateTime? CreationTime { get; set; }
    public string CreatorUserId { get; set; }
    /// <summary>
    /// Any type outside the seven listed ones yields "Ticket ...".
    /// </summary>
    public string GetTypeText
    {
        get
        {
            switch (TicketTimelineTypeId)
            {
                case TimelineType.CREATE:
                    return "Ticket was created";
                case TimelineType.UPDATE:
                    return "Ticket was updated";
                case TimelineType.DELETE:
                    return "Ticket was deleted";
                case TimelineType.CHANGE_STATUS:
                    return "Ticket status has been changed";
                case TimelineType.ADD_COMMENT:
                    return "Ticket has new comment";
                case TimelineType.FORWARD:
                    return "Ticket was forwarded";
                case TimelineType.ACCEPT:
                    return "Ticket has accepted";
                default:
                    return "Ticket ...";
            }
        }
    }
    public string CreatorAvatar { get; set; }

    /// <summary>
    /// Returns null for a null entity.
    /// </summary>
    public static TimelineDto Map(TimelineEntity result, string token)
    {
        if (result == null)
        {
            return null;
        }

        var requestPath = "/Profile/GetProfilePictureByUser";
        // A null or empty creator id is sent as userId=-1.
        var userId = "-1";
        if (!string.IsNullOrEmpty(result.ticketTimeline.CreatorUserId))
        {
            userId = result.ticketTimeline.CreatorUserId;
        }
        
        // Only the token is URL-escaped. For example, creator "u7" and token "a+b" give
        // "/Profile/GetProfilePictureByUser?userId=u7&enc_auth_token=a%2Bb", and a missing token
        // leaves the parameter empty.
        var encAuthToken = string.Empty;
        if (!string.IsNullOrEmpty(token))
        {
            encAuthToken = Uri.EscapeDataString(token);
        }

        // CreatorAvatar is a relative path with no host.
        return new TimelineDto
        {
            Id = result.ticketTimeline.Id,
            CreatorFullName = result.CreatorFullName,
            CreatorUsername = result.CreatorUsername,
            CreatorEmail = result.CreatorEmail,
            TicketId = result.ticketTimeline.TicketId,
            TicketTimelineTypeId = result.ticketTimeline.TicketTimelineTypeId,
            CreationTime = result.ticketTimeline.CreationTime,
            CreatorUserId = result.ticketTimeline.CreatorUserId,
            CreatorAvatar = $"{requestPath}?userId={userId}&enc_auth_token={encAuthToken}"
        };
    }
}
