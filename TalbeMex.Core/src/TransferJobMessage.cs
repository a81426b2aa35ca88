/*
 * Carries one transfer job's ids, job type, storage id and paths as an immutable record, so two
 * messages with equal values compare equal; JobTypeCode must be set.
 */
namespace TalbeMex.Core;

/// <summary>
/// Queue envelope for one physical transfer job.
/// </summary>
public sealed record TransferJobMessage
{
    public int JobId { get; init; }
    public int MachineId { get; init; }
    public int ParentMachineId { get; init; }
    public int CommandId { get; init; }
    public int JobTypeId { get; init; }
    public string JobTypeCode { get; init; } = null!;
    public int StorageId { get; init; }
    public string? SourcePath { get; init; }
    public string? DestinationPath { get; init; }
}
