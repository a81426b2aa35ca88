/*
 * Pairs a nullable roomId with a socketId string.
 */
namespace SollaTro.Core.Entity.Settings;

public class LiveChatNotifyMessageEntity
{
    public int? roomId { get; set; }

    public string socketId { get; set; }
}
