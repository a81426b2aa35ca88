/*
 * Defines how physical servers are stored and looked up by id or MAC. The boot-version update does
 * nothing by default and returns false, so only implementations that override it save the version.
 */
namespace TalbeMex.Core;

/// <summary>物理服存储；不假设 SQL/EF/Redis。</summary>
public interface IPhysicalServerRepository : IRepository<PhysicalServer, int>, IReadRepository<PhysicalServer, int>
{
    Task<IReadOnlyList<PhysicalServer>> ListAsync(CancellationToken cancellationToken = default);

    Task<PhysicalServer?> GetByMacAsync(string macAddress, CancellationToken cancellationToken = default);

    /// <summary>上报时版本变更则只更新 VERSION（不写 REDIS，避免每次心跳 DEL 击穿 PostgreSQL 缓存）。</summary>
    Task<bool> UpdateBootVersionIfChangedAsync(
        int serverId,
        string version,
        CancellationToken cancellationToken = default)
        => Task.FromResult(false);
}
