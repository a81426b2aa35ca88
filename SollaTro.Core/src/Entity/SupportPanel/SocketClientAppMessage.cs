/*
 * Envelope for a message exchanged with the client app: topic, broadcast flag, client id, command
 * name and an untyped data payload.
 */
namespace SollaTro.Core.Entity.SupportPanel
{
    public class SocketClientAppMessage
    {
        public string topicName { set; get; }
        public bool broadcast { set; get; }
        public string clientId { set; get; }
        public string cmdName { set; get; }
        public object data { set; get; }
    }
}
