/*
 * Attaches a resource key to a field, such as an enum member; Description is looked up through
 * Localization.Get on each read, so resolver changes apply immediately.
 */
using System;
using System.ComponentModel;

namespace SollaTro.Core;

[AttributeUsage(AttributeTargets.Field)]
public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
{
    public LocalizedDescriptionAttribute(string resourceKey)
    {
        ResourceKey = resourceKey;
    }

    public string ResourceKey { get; }

    public override string Description => Localization.Get(ResourceKey);
}
