/*
 * Pairs a nullable ticketId with a socketId string.
 */
using System.Text.Json.Serialization;

namespace SollaTro.Core.Entity.Settings;

public class LiveChatRemoveRoomEntity
{
    public int? ticketId { get; set; }

    public string socketId { get; set; }
}
