/*
 * Envelope for a Kafka message: client id, topic, command name, broadcast flag and untyped
 * payload.
 */
namespace SollaTro.Core.Entity.Rental
{
    public class RentalKafkaMessage
    {
        public string ClientId { get; set; }
        public string TopicName { get; set; }
        public string CmdName { get; set; }
        public bool Broadcast { get; set; }
        public object Data { get; set; }
    }
}
