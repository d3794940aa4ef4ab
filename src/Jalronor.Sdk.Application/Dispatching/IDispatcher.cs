using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Queries;

namespace Jalronor.Sdk.Application.Dispatching;

/// <summary>
/// Dispatches commands and queries to their registered handlers (with the registered pipeline behaviours applied).
/// </summary>
public interface IDispatcher
{
    /// <summary>
    /// Dispatches a command that returns no value to its registered handler (through the pipeline).
    /// </summary>
    Task SendAsync(ICommand command, CancellationToken cancellationToken = default);

    /// <summary>
    /// Dispatches a command that returns <typeparamref name="TResponse"/> to its registered handler (through the pipeline).
    /// </summary>
    Task<TResponse> SendAsync<TResponse>(ICommand<TResponse> command, CancellationToken cancellationToken = default);

    /// <summary>
    /// Dispatches a query that returns no value to its registered handler (through the pipeline).
    /// </summary>
    Task QueryAsync(IQuery query, CancellationToken cancellationToken = default);

    /// <summary>
    /// Dispatches a query that returns <typeparamref name="TResponse"/> to its registered handler (through the pipeline).
    /// </summary>
    Task<TResponse> QueryAsync<TResponse>(IQuery<TResponse> query, CancellationToken cancellationToken = default);

    /// <summary>
    /// Dispatches a streamed query to its registered streaming handler, yielding items as they are produced.
    /// The <see cref="CancellationToken"/> ends the enumeration cooperatively (default <see langword="None"/>).
    /// </summary>
    IAsyncEnumerable<TItem> Stream<TItem>(IStreamQuery<TItem> query, CancellationToken cancellationToken = default);

    /// <summary>
    /// Dispatches a streamed command to its registered streaming handler, yielding items as they are produced.
    /// The <see cref="CancellationToken"/> ends the enumeration cooperatively (default <see langword="None"/>).
    /// </summary>
    IAsyncEnumerable<TItem> Stream<TItem>(IStreamCommand<TItem> command, CancellationToken cancellationToken = default);
}
