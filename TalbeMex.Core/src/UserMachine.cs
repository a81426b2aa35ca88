namespace TalbeMex.Core;

/// <summary>Tracks registration count of each device per user to enforce per-plan device limits.</summary>
/// <remarks>Maps to SQL <c>dbo.UserMachines</c>. Natural identity: (UserId, MachineId).</remarks>
public sealed class UserMachine : IAuditable
{
    /// <summary>
    /// Soft-deleted rows keep their (UserId, MachineId) pair. Device-limit counts must decide
    /// whether rows with Deleted set still count.
    /// </summary>
    public int Id { get; set; }
    public string UserId { get; set; } = string.Empty;
    public int MachineId { get; set; }

    public bool Deleted { get; set; }

    public DateTimeOffset CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModifiedAt { get; set; }
    public string? LastModifiedBy { get; set; }
}
