/*
 * An init-only request that carries what is needed to create a data transfer job; the strings and
 * the path list default to empty values rather than null.
 */
namespace TalbeMex.Core;

public sealed record CreateDataTransferJob
{
    public DataTransferKind Kind { get; init; }
    public string UserId { get; init; } = string.Empty;
    public string UserName { get; init; } = string.Empty;
    public int? MachineId { get; init; }
    public string? VhdxPath { get; init; }
    public IReadOnlyList<DataTransferPath> Paths { get; init; } = [];
    public string? IdempotencyKey { get; init; }
}
