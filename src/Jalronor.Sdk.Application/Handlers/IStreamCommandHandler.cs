using Jalronor.Sdk.Application.Commands;

namespace Jalronor.Sdk.Application.Handlers;

/// <summary>
/// Handles a stream command that produces a bounded sequence of items.
/// </summary>
/// <typeparam name="TCommand">The stream command type it handles.</typeparam>
/// <typeparam name="TItem">The item type of the sequence.</typeparam>
public interface IStreamCommandHandler<TCommand, TItem>
    where TCommand : IStreamCommand<TItem>
{
    /// <summary>
    /// Produces the sequence of items.
    /// </summary>
    /// <param name="command">The stream command.</param>
    /// <param name="cancellationToken">A token to cancel consumption.</param>
    /// <returns>A bounded asynchronous sequence of items.</returns>
    System.Collections.Generic.IAsyncEnumerable<TItem> Handle(
        TCommand command,
        System.Threading.CancellationToken cancellationToken);
}
