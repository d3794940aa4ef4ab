using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Pipeline;
using Jalronor.Sdk.Application.Queries;
using Jalronor.Sdk.Application.Telemetry;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Application.Dispatching.Internal;

/// <summary>
/// Non-generic base used by <c>Dispatcher</c> to drive query handling without a returned value.
/// </summary>
internal abstract class QueryHandlerWrapperBase
{
    public abstract Task HandleAsync(IQuery query, IServiceProvider services, CancellationToken cancellationToken);
}

/// <summary>
/// Base used by <c>Dispatcher</c> to drive query handling with a returned value.
/// </summary>
internal abstract class QueryHandlerWrapperBase<TResponse>
{
    public abstract Task<TResponse> HandleAsync(IQuery<TResponse> query, IServiceProvider services, CancellationToken cancellationToken);
}

/// <summary>
/// Wraps a query/response handler invocation with its registered pipeline behaviours.
/// </summary>
internal sealed class QueryHandlerWrapper<TQuery, TResponse> : QueryHandlerWrapperBase<TResponse>
    where TQuery : IQuery<TResponse>
{
    public override Task<TResponse> HandleAsync(IQuery<TResponse> query, IServiceProvider services, CancellationToken cancellationToken)
    {
        var typedQuery = (TQuery)query;
        // Resolution is deferred to the innermost call, so a behaviour that returns early skips
        // the handler lookup altogether.
        static RequestHandlerDelegate<TResponse> BuildInner(IServiceProvider services, TQuery request, CancellationToken token) =>
            () => (services.GetService<IQueryHandler<TQuery, TResponse>>()
                   ?? throw new HandlerNotFoundException(typeof(IQueryHandler<TQuery, TResponse>))).HandleAsync(request, token);

        var inner = BuildInner(services, typedQuery, cancellationToken);
        // Reverse, then fold: the first registered behaviour ends up outermost and runs first.
        var pipeline = services.GetServices<IPipelineBehavior<TQuery, TResponse>>()
            .Reverse()
            .Aggregate(inner, (next, behavior) => () => behavior.HandleAsync(typedQuery, next, cancellationToken));

        return DispatchTrace.TrackAsync("query", typeof(TQuery), () => pipeline());
    }
}

/// <summary>
/// Wraps a query handler invocation for queries that do not return a value (returns <see cref="Unit"/> through the pipeline).
/// </summary>
internal sealed class QueryHandlerWrapper<TQuery> : QueryHandlerWrapperBase
#pragma warning disable RCS1046
    where TQuery : IQuery
#pragma warning restore RCS1046
{
    public override async Task HandleAsync(IQuery query, IServiceProvider services, CancellationToken cancellationToken)
    {
        var typedQuery = (TQuery)query;
        // The result is mapped to Unit so queries without a result share the pipeline behaviour
        // shape of result queries.
        RequestHandlerDelegate<Unit> inner = async () =>
        {
            await (services.GetService<IQueryHandler<TQuery>>()
                   ?? throw new HandlerNotFoundException(typeof(IQueryHandler<TQuery>))).HandleAsync(typedQuery, cancellationToken);
            return Unit.Value;
        };

        var pipeline = services.GetServices<IPipelineBehavior<TQuery, Unit>>()
            .Reverse()
            .Aggregate(inner, (next, behavior) => () => behavior.HandleAsync(typedQuery, next, cancellationToken));

        await DispatchTrace.TrackAsync("query", typeof(TQuery), () => pipeline());
    }
}
