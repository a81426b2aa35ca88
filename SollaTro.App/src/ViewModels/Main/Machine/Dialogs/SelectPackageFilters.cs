/*
 * Narrows a package sequence by GPU count and by a model substring, chaining lazy LINQ filters so
 * nothing is evaluated until the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaTro.Core.Entity.Rental;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

public static class SelectPackageFilters
{
    /// <summary>
    /// Matched case-insensitively against gpuCountFilter; any other value, null included, applies
    /// no count filter.
    /// </summary>
    public const string GpuSingle = "single";
    public const string GpuMultiple = "multiple";
    public const string Model4090 = "4090";
    public const string Model5090 = "5090";

    public static IEnumerable<ServicePackageViewEntity> Apply(
        IEnumerable<ServicePackageViewEntity> packages,
        string? gpuCountFilter,
        string? modelNumberFilter)
    {
        ArgumentNullException.ThrowIfNull(packages);

        IEnumerable<ServicePackageViewEntity> q = packages;

        if (string.Equals(gpuCountFilter, GpuSingle, StringComparison.OrdinalIgnoreCase))
        {
            q = q.Where(p => p.NumberCard == 1);
        }
        else if (string.Equals(gpuCountFilter, GpuMultiple, StringComparison.OrdinalIgnoreCase))
        {
            q = q.Where(p => p.NumberCard > 1);
        }

        // A null or blank model skips this filter; otherwise " 4090 " trims to "4090" and matches
        // "RTX 4090".
        if (!string.IsNullOrWhiteSpace(modelNumberFilter))
        {
            string model = modelNumberFilter!.Trim();
            // A package passes if either DetailGraphic or GetTypeCardLast contains the model text;
            // empty fields never match.
            q = q.Where(p =>
                (!string.IsNullOrEmpty(p.DetailGraphic) &&
                 p.DetailGraphic.Contains(model, StringComparison.OrdinalIgnoreCase))
                || (!string.IsNullOrEmpty(p.GetTypeCardLast) &&
                    p.GetTypeCardLast.Contains(model, StringComparison.OrdinalIgnoreCase)));
        }

        return q;
    }
}
