using Jalronor.Sdk.Application.Pipeline;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Application.Dispatching.Internal;

/// <summary>
/// Composes streamed pipeline behaviours around a base handler delegate producing <see cref="IAsyncEnumerable{TItem}"/>.
/// </summary>
internal static class StreamPipeline
{
    /// <summary>
    /// Composes any registered <see cref="IStreamPipelineBehavior{TRequest,TItem}"/> around <paramref name="handler"/>, producing the
    /// outermost <see cref="IAsyncEnumerable{TItem}"/> to be returned to the caller.
    /// </summary>
    public static IAsyncEnumerable<TItem> Open<TRequest, TItem>(
        TRequest request,
        IServiceProvider services,
        StreamHandlerDelegate<TItem> handler,
        CancellationToken cancellationToken)
    {
        // As with requests, the first registered stream behaviour becomes the outermost wrapper
        // around the item sequence.
        var pipeline = services.GetServices<IStreamPipelineBehavior<TRequest, TItem>>()
            .Reverse()
            .Aggregate(handler, (next, behavior) => () => behavior.Handle(request, next, cancellationToken));

        // Invoking the pipeline only builds the outer sequence; items are produced as the caller
        // enumerates it.
        return pipeline();
    }
}
