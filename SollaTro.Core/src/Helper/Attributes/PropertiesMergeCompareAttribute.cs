namespace SollaTro.Core.Helper.Attributes;

/// <summary>
/// Marks a property that is compared when two copies of an item are merged.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class PropertiesMergeCompareAttribute : Attribute
{
}
