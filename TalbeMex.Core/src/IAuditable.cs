namespace TalbeMex.Core;

/// <summary>
/// Who created and last changed a persisted entity, and when.
/// </summary>
public interface IAuditable
{
    DateTimeOffset CreatedAt { get; set; }
    string? CreatedBy { get; set; }
    DateTimeOffset LastModifiedAt { get; set; }
    string? LastModifiedBy { get; set; }
}
