namespace Jalronor.Sdk.Application.Pipeline;

/// <summary>
/// A cross-cutting behavior that wraps stream-handler execution, preserving the
/// stream shape. Mirrors <see cref="IPipelineBehavior{TRequest,TResponse}"/>.
/// </summary>
/// <typeparam name="TRequest">The stream command/query type.</typeparam>
/// <typeparam name="TItem">The item type of the stream.</typeparam>
public interface IStreamPipelineBehavior<TRequest, TItem>
{
    /// <summary>
    /// Wraps the handler invocation.
    /// </summary>
    /// <param name="request">The stream command/query.</param>
    /// <param name="next">The next step in the pipeline (eventually the handler).</param>
    /// <param name="cancellationToken">A token to cancel consumption.</param>
    /// <returns>The bounded sequence produced by the handler.</returns>
    System.Collections.Generic.IAsyncEnumerable<TItem> Handle(
        TRequest request,
        StreamHandlerDelegate<TItem> next,
        System.Threading.CancellationToken cancellationToken);
}
