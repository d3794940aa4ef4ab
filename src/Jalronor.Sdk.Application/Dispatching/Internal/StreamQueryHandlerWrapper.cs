/*
 * Adapts a streamed query to its typed handler. The query is cast, streaming behaviours are
 * composed around a delegate that resolves IStreamQueryHandler, and the stream is traced.
 */
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;
using Jalronor.Sdk.Application.Telemetry;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Application.Dispatching.Internal;

/// <summary>
/// Base used by <c>Dispatcher</c> to drive streamed query handling.
/// </summary>
internal abstract class StreamQueryHandlerWrapperBase<TItem>
{
    public abstract IAsyncEnumerable<TItem> Handle(IStreamQuery<TItem> query, IServiceProvider services, CancellationToken cancellationToken);
}

/// <summary>
/// Wraps a streamed-query handler invocation with its streaming pipeline behaviours.
/// </summary>
internal sealed class StreamQueryHandlerWrapper<TQuery, TItem> : StreamQueryHandlerWrapperBase<TItem>
    where TQuery : IStreamQuery<TItem>
{
    public override IAsyncEnumerable<TItem> Handle(IStreamQuery<TItem> query, IServiceProvider services, CancellationToken cancellationToken)
    {
        var typedQuery = (TQuery)query;
        // Traced under the "stream" label, not "query" as non-streamed queries are. The handler
        // lookup is deferred into the innermost delegate, which uses the token that TrackStream
        // supplies rather than cancellationToken itself.
        return DispatchTrace.TrackStream<TItem>("stream", typeof(TQuery), token => StreamPipeline.Open<TQuery, TItem>(
            typedQuery,
            services,
            () => (services.GetService<IStreamQueryHandler<TQuery, TItem>>()
                   ?? throw new HandlerNotFoundException(typeof(IStreamQueryHandler<TQuery, TItem>))).Handle(typedQuery, token),
            token), cancellationToken);
    }
}
