/*
 * Pairs an integer type code with a path string.
 */
namespace SollaTro.Core.Entity.Application;

public class EventSyncDataObject
{
    public int type { get; set; }
    public string path { get; set; }
}
