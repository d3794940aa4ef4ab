using Jalronor.Sdk.Application.Queries;

namespace Jalronor.Sdk.Application.Handlers;

/// <summary>
/// Handles a stream query that produces a bounded sequence of items.
/// </summary>
/// <typeparam name="TQuery">The stream query type it handles.</typeparam>
/// <typeparam name="TItem">The item type of the sequence.</typeparam>
public interface IStreamQueryHandler<TQuery, TItem>
    where TQuery : IStreamQuery<TItem>
{
    /// <summary>
    /// Produces the sequence of items.
    /// </summary>
    /// <param name="query">The stream query.</param>
    /// <param name="cancellationToken">A token to cancel consumption.</param>
    /// <returns>A bounded asynchronous sequence of items.</returns>
    System.Collections.Generic.IAsyncEnumerable<TItem> Handle(
        TQuery query,
        System.Threading.CancellationToken cancellationToken);
}
