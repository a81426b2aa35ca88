namespace TalbeMex.Core;

/// <summary>
/// The PostgreSQL table behind one entity (see <see cref="DbSchema"/>).
/// </summary>
public sealed class DbTable
{
    public required Type EntityType { get; init; }
    public required string Name { get; init; }
    public required string KeyColumn { get; init; }
    public required string KeyProperty { get; init; }
    public bool KeyIsIdentity { get; init; }
    public bool HasDeleted { get; init; }
    public string DeletedColumn { get; init; } = "DELETED";
    public IReadOnlyList<DbColumn> Columns { get; init; } = [];
}
