/*
 * Describes a socket message: topic name, broadcast flag, client ID, command name and an untyped
 * data payload.
 */
namespace SollaTro.Core.Entity.Application;

public class SocketMessageEntity
{
    public string topicName { get; set; }
    public bool broadcast { get; set; }
    public string clientId { get; set; }
    public string cmdName { get; set; }
    public object data { get; set; }
}
