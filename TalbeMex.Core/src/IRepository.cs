namespace TalbeMex.Core;

/// <summary>
/// Write side of an entity store; no storage technology is assumed.
/// </summary>
public interface IRepository<TEntity, in TKey> where TEntity : class
{
    Task UpdateAsync(TEntity entity, CancellationToken cancellationToken = default);
}
