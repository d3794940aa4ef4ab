/*
 * Routes each command, query or streamed request to a generic wrapper closed over the request's
 * runtime type, which resolves the handler and the behaviour pipeline from the provider given at
 * construction. Wrappers are built by reflection on first use and kept in static dictionaries
 * shared by every Dispatcher instance, so later dispatches of the same type skip reflection. The
 * dispatcher holds only the provider, and handlers are resolved on each call.
 */
using System.Collections.Concurrent;
using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Dispatching.Internal;
using Jalronor.Sdk.Application.Queries;

namespace Jalronor.Sdk.Application.Dispatching;

/// <summary>
/// Runtime <see cref="IDispatcher"/>. Resolves the registered handler (and the behaviour pipeline) per call from the service provider it was constructed with.
/// </summary>
public sealed class Dispatcher : IDispatcher
{
    /// <summary>
    /// Keyed by the command's runtime type rather than the declared type, so a command passed as
    /// ICommand still reaches its concrete wrapper.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, CommandHandlerWrapperBase> CommandWrappers = new();

    /// <summary>
    /// Values are typed as object because the wrapper base differs per TResponse, and the call site
    /// casts them back. The key pairs the runtime type with TResponse, for example (a command type,
    /// Guid).
    /// </summary>
    private static readonly ConcurrentDictionary<(Type RequestType, Type ResponseType), object> CommandWrappersWithResponse = new();

    private static readonly ConcurrentDictionary<Type, QueryHandlerWrapperBase> QueryWrappers = new();

    private static readonly ConcurrentDictionary<(Type RequestType, Type ResponseType), object> QueryWrappersWithResponse = new();

    private static readonly ConcurrentDictionary<(Type RequestType, Type ItemType), object> StreamQueryWrappers = new();

    private static readonly ConcurrentDictionary<(Type RequestType, Type ItemType), object> StreamCommandWrappers = new();

    /// <summary>
    /// Passed unchanged into every wrapper call, so behaviours and handlers come from this
    /// provider's registrations.
    /// </summary>
    private readonly IServiceProvider dispatchServices;

    /// <summary>
    /// Initializes a new dispatcher against the given service provider.
    /// </summary>
    public Dispatcher(IServiceProvider services)
    {
        this.dispatchServices = services;
    }

    /// <inheritdoc />
    public Task SendAsync(ICommand command, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(command);

        // GetOrAdd may run the factory more than once under concurrent first calls, but only one
        // wrapper is stored and returned.
        var wrapper = CommandWrappers.GetOrAdd(
            command.GetType(),
            commandType => (CommandHandlerWrapperBase)Activator.CreateInstance(typeof(CommandHandlerWrapper<>).MakeGenericType(commandType))!);

        return wrapper.HandleAsync(command, this.dispatchServices, cancellationToken);
    }

    /// <inheritdoc />
    public Task<TResponse> SendAsync<TResponse>(ICommand<TResponse> command, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(command);

        // This cast holds because the factory builds CommandHandlerWrapper<TCommand, TResponse>,
        // which derives from CommandHandlerWrapperBase<TResponse>, and the key carries the same
        // TResponse as this call.
        var wrapper = (CommandHandlerWrapperBase<TResponse>)CommandWrappersWithResponse.GetOrAdd(
            (command.GetType(), typeof(TResponse)),
            key => Activator.CreateInstance(typeof(CommandHandlerWrapper<,>).MakeGenericType(key.RequestType, key.ResponseType))!);

        return wrapper.HandleAsync(command, this.dispatchServices, cancellationToken);
    }

    /// <inheritdoc />
    public Task QueryAsync(IQuery query, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(query);

        var wrapper = QueryWrappers.GetOrAdd(
            query.GetType(),
            queryType => (QueryHandlerWrapperBase)Activator.CreateInstance(typeof(QueryHandlerWrapper<>).MakeGenericType(queryType))!);

        return wrapper.HandleAsync(query, this.dispatchServices, cancellationToken);
    }

    /// <inheritdoc />
    public Task<TResponse> QueryAsync<TResponse>(IQuery<TResponse> query, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(query);

        // Same pattern as the command cache: the runtime query type and TResponse select one
        // cached QueryHandlerWrapper.
        var wrapper = (QueryHandlerWrapperBase<TResponse>)QueryWrappersWithResponse.GetOrAdd(
            (query.GetType(), typeof(TResponse)),
            key => Activator.CreateInstance(typeof(QueryHandlerWrapper<,>).MakeGenericType(key.RequestType, key.ResponseType))!);

        return wrapper.HandleAsync(query, this.dispatchServices, cancellationToken);
    }

    /// <inheritdoc />
    public IAsyncEnumerable<TItem> Stream<TItem>(IStreamQuery<TItem> query, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(query);

        // Keyed by the item type rather than a response type. Streamed queries and streamed
        // commands use separate caches and wrapper types.
        var wrapper = (StreamQueryHandlerWrapperBase<TItem>)StreamQueryWrappers.GetOrAdd(
            (query.GetType(), typeof(TItem)),
            key => Activator.CreateInstance(typeof(StreamQueryHandlerWrapper<,>).MakeGenericType(key.RequestType, key.ItemType))!);

        return wrapper.Handle(query, this.dispatchServices, cancellationToken);
    }

    /// <inheritdoc />
    public IAsyncEnumerable<TItem> Stream<TItem>(IStreamCommand<TItem> command, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(command);

        var wrapper = (StreamCommandHandlerWrapperBase<TItem>)StreamCommandWrappers.GetOrAdd(
            (command.GetType(), typeof(TItem)),
            key => Activator.CreateInstance(typeof(StreamCommandHandlerWrapper<,>).MakeGenericType(key.RequestType, key.ItemType))!);

        // The command is not cast here. The wrapper casts it to its concrete type before composing
        // the streaming pipeline.
        return wrapper.Handle(command, this.dispatchServices, cancellationToken);
    }
}
