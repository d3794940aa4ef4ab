using Jalronor.Sdk.Domain;

namespace Jalronor.Sdk.Application.Repositories;

/// <summary>
/// Persists aggregates of a given type. Implementations live in Persistence.
/// </summary>
/// <typeparam name="TAggregate">The aggregate root type.</typeparam>
public interface IRepository<TAggregate>
    where TAggregate : class
{
    /// <summary>
    /// Gets an aggregate by its typed identifier.
    /// </summary>
    /// <typeparam name="TId">The identifier type.</typeparam>
    /// <param name="id">The identifier.</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>The aggregate, or <see langword="null"/> when not found.</returns>
    System.Threading.Tasks.Task<TAggregate?> GetByIdAsync<TId>(
        TId id,
        System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// Adds a new aggregate to the repository.
    /// </summary>
    /// <param name="aggregate">The aggregate to add.</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>A task that completes when added.</returns>
    System.Threading.Tasks.Task AddAsync(
        TAggregate aggregate,
        System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// Removes an aggregate from the repository.
    /// </summary>
    /// <param name="aggregate">The aggregate to remove.</param>
    void Remove(TAggregate aggregate);

    /// <summary>
    /// Finds aggregates satisfying a domain specification.
    /// </summary>
    /// <param name="specification">The specification.</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>The matched aggregates.</returns>
    System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<TAggregate>> FindAsync(
        Specification<TAggregate> specification,
        System.Threading.CancellationToken cancellationToken = default);
}
