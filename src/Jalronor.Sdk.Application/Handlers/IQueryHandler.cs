using Jalronor.Sdk.Application.Queries;

namespace Jalronor.Sdk.Application.Handlers;

/// <summary>
/// Handles a query that produces no response.
/// </summary>
/// <typeparam name="TQuery">The query type it handles.</typeparam>
public interface IQueryHandler<TQuery>
    where TQuery : IQuery
{
    /// <summary>
    /// Executes the query.
    /// </summary>
    /// <param name="query">The query.</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>A task that completes when the query has been handled.</returns>
    System.Threading.Tasks.Task HandleAsync(
        TQuery query,
        System.Threading.CancellationToken cancellationToken);
}

/// <summary>
/// Handles a query that produces a response.
/// </summary>
/// <typeparam name="TQuery">The query type it handles.</typeparam>
/// <typeparam name="TResponse">The response produced.</typeparam>
public interface IQueryHandler<TQuery, TResponse>
    where TQuery : IQuery<TResponse>
{
    /// <summary>
    /// Executes the query.
    /// </summary>
    /// <param name="query">The query.</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>A task producing the response.</returns>
    System.Threading.Tasks.Task<TResponse> HandleAsync(
        TQuery query,
        System.Threading.CancellationToken cancellationToken);
}
