/*
 * Immutable description of one software license change, where every field except Id and Kind is
 * optional.
 */
namespace TalbeMex.Core;

public sealed record SoftwareLicenseChange(
    string Id, string Kind, string? SoftwareName = null, bool? InUsed = null, int? Status = null,
    long? VmMachineId = null, string? UserId = null, string? ComputerName = null, string? By = null);
