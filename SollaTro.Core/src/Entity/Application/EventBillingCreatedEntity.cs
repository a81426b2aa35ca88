/*
 * Carries the user ID for a billing-created event.
 */
namespace SollaTro.Core.Entity.Application;

public class EventBillingCreatedEntity
{
    public string UserId { get; set; }
}
