namespace TalbeMex.Core;

/// <summary>
/// Read side of an entity store: one entity by its key, or null when there is none.
/// </summary>
public interface IReadRepository<TEntity, in TKey> where TEntity : class
{
    Task<TEntity?> GetByIdAsync(TKey id, CancellationToken cancellationToken = default);
}
