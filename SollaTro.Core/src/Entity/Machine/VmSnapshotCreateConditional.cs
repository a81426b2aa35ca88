/*
 * Reports whether creating a snapshot is allowed, with a message, a maximum count and a TypeUser
 * code.
 */
namespace SollaTro.Core.Entity.Machine;

public class VmSnapshotCreateConditional
{
    public bool AllowedCreated { get; set; }

    public string MessageInfo { get; set; }

    public int MaxSnapshot { get; set; }

    public int TypeUser { get; set; }
}
