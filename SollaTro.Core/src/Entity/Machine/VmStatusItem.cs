/*
 * These are text and value pairs. VmStatusItem2 differs only in that its Value may be null.
 */
namespace SollaTro.Core.Entity.Machine;

public class VmStatusItem
{
    public string Text { get; set; }

    public int Value { get; set; }
}

public class VmStatusItem2
{
    public string Text { get; set; }

    public int? Value { get; set; }
}
