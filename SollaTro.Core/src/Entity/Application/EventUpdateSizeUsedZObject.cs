/*
 * Carries a single size value as a 64-bit integer.
 */
namespace SollaTro.Core.Entity.Application;

public class EventUpdateSizeUsedZObject
{
    public long size { get; set; }
}
