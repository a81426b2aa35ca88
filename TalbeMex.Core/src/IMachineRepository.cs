/*
 * Defines how cloud machines are stored and looked up: by id, by owner, by physical server, by
 * exact name, or as an active session matched on MAC address and computer name. It also covers a
 * check for whether a server is busy and a read of image transfer load. The status-comment
 * UpdateAsync overload is the only member with a default body.
 */
namespace TalbeMex.Core;

/// <summary>云机存储；不假设 SQL/EF/Redis。</summary>
public interface IMachineRepository : IRepository<Machine, int>, IReadRepository<Machine, int>
{
    Task<IReadOnlyList<Machine>> ListAsync(CancellationToken cancellationToken = default);

    Task<IReadOnlyList<Machine>> ListOpenPaygAsync(CancellationToken cancellationToken = default);

    Task<IReadOnlyList<Machine>> ListByUserIdAsync(string userId, CancellationToken cancellationToken = default);

    /// <summary>物理服上未标记为已删除的机器（与 CloudMachine.class 中列出该机同语义）。</summary>
    Task<IReadOnlyList<Machine>> ListByServerIdAsync(int serverId, CancellationToken cancellationToken = default);

    /// <summary>按云机显示名称精确查询（含已删除行）。</summary>
    Task<Machine?> GetByNameAsync(string name, CancellationToken cancellationToken = default);

    /// <summary>物理服上活跃会话（非关机且非销毁），供物理服密码链路。</summary>
    Task<Machine?> FindActiveSessionAsync(
        string macAddress,
        string computerName,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 物理服绑定的活动租约是否占用该机（正在启动 / 运行 / 关机中），排除关机态与已销毁机。
    /// 判定时跳过 <paramref name="exceptMachineId"/> 对应的机器本身。
    /// </summary>
    Task<bool> IsServerBusyAsync(int serverId, int exceptMachineId, CancellationToken cancellationToken = default);

    Task<ImageTransferLoad> GetImageTransferLoadAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// The default body drops statusHistoryComment and forwards to the two-argument UpdateAsync, so
    /// the comment is kept only by implementations that override this overload.
    /// </summary>
    Task UpdateAsync(Machine entity, string statusHistoryComment, CancellationToken cancellationToken = default)
        => UpdateAsync(entity, cancellationToken);
}
