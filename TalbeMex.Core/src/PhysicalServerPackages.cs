/*
 * Loads each physical server's package ids from one VM_SERVER_PACKAGE query and chooses a main
 * package. The caller runs ByServerIdsSql for a set of server ids, maps the result to Row, and
 * passes it to Attach. MainPackageId then reads PackageIds, falls back to the server's PackageId,
 * and resolves the ids against a supplied package list.
 */
namespace TalbeMex.Core;

/// <summary>批量挂载物理服机型绑定，避免列表/详情逐行查询 VM_SERVER_PACKAGE。</summary>
public static class PhysicalServerPackages
{
    public const string ByServerIdsSql = """
        SELECT "SERVER_ID" AS "ServerId", "PACKAGE_ID"::text AS "PackageId"
        FROM "VM_SERVER_PACKAGE"
        WHERE "SERVER_ID" = ANY(@Ids)
        ORDER BY "SERVER_ID", "PACKAGE_ID"
        """;

    public sealed class Row
    {
        public int ServerId { get; set; }
        public string PackageId { get; set; } = string.Empty;
    }

    public static void Attach(IEnumerable<PhysicalServer> servers, IEnumerable<Row> rows)
    {
        // Rows with a blank package id are dropped, and ids are trimmed before grouping by
        // ServerId.
        var byServer = rows
            .Where(r => !string.IsNullOrWhiteSpace(r.PackageId))
            .GroupBy(r => r.ServerId)
            .ToDictionary(
                g => g.Key,
                g => g.Select(r => r.PackageId.Trim()).ToList());

        foreach (var server in servers)
        {
            // A server with no rows gets an empty list, which overwrites any earlier value.
            if (!byServer.TryGetValue(server.Id, out var ids))
            {
                server.PackageIds = [];
                continue;
            }

            var primary = server.PackageId?.Trim();
            // Duplicate ids are merged ignoring case, and the server's own PackageId moves to the
            // front. The sort is stable, so the others keep query order. For example, ids
            // ["3","7"] with PackageId "7" become ["7","3"].
            server.PackageIds = ids
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(id => string.Equals(id, primary, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                .ToArray();
        }
    }

    /// <summary>主机型选择：无合作方优先 → 主机型 → 排序靠前 → ID。</summary>
    public static string? MainPackageId(PhysicalServer server, IEnumerable<GpuPackage> packages)
    {
        var byId = new Dictionary<string, GpuPackage>(StringComparer.OrdinalIgnoreCase);
        foreach (var package in packages)
        {
            if (!package.Deleted && !string.IsNullOrWhiteSpace(package.Id))
            {
                // The first package for each id wins. Deleted packages and blank ids are skipped.
                byId.TryAdd(package.Id.Trim(), package);
            }
        }

        var primary = server.PackageId?.Trim();
        var ids = server.PackageIds
            .Where(id => !string.IsNullOrWhiteSpace(id))
            .Select(id => id.Trim())
            .ToArray();
        if (ids.Length == 0 && !string.IsNullOrWhiteSpace(primary))
        {
            ids = [primary];
        }

        // Ids with no matching package are dropped. Packages with no partner (a PartnerId of null
        // or 0) come first, then the primary, then lower Ordered, then Id. For example, primary A
        // with partner 5 loses to B with no partner. The result is null if no id resolves.
        return ids
            .Select(id => byId.GetValueOrDefault(id))
            .OfType<GpuPackage>()
            .OrderBy(p => p.PartnerId.GetValueOrDefault() != 0 ? 1 : 0)
            .ThenBy(p => string.Equals(p.Id.Trim(), primary, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
            .ThenBy(p => p.Ordered)
            .ThenBy(p => p.Id, StringComparer.Ordinal)
            .FirstOrDefault()
            ?.Id;
    }
}
