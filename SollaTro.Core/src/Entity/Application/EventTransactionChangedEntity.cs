/*
 * Carries a user's ID and username for a transaction-changed event.
 */
namespace SollaTro.Core.Entity.Application;

public class EventTransactionChangedEntity
{
    public string UserId { get; set; }
    public string Username { get; set; }
}
