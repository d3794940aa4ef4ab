/*
 * Adapts a streamed command to its typed handler. The command is cast to its concrete type, the
 * streaming behaviours are composed around a delegate that resolves IStreamCommandHandler, and the
 * whole stream is traced under the "command" label.
 */
using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Telemetry;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Application.Dispatching.Internal;

/// <summary>
/// Base used by <c>Dispatcher</c> to drive streamed command handling.
/// </summary>
internal abstract class StreamCommandHandlerWrapperBase<TItem>
{
    public abstract IAsyncEnumerable<TItem> Handle(IStreamCommand<TItem> command, IServiceProvider services, CancellationToken cancellationToken);
}

/// <summary>
/// Wraps a streamed-command handler invocation with its streaming pipeline behaviours.
/// </summary>
internal sealed class StreamCommandHandlerWrapper<TCommand, TItem> : StreamCommandHandlerWrapperBase<TItem>
    where TCommand : IStreamCommand<TItem>
{
    public override IAsyncEnumerable<TItem> Handle(IStreamCommand<TItem> command, IServiceProvider services, CancellationToken cancellationToken)
    {
        var typedCommand = (TCommand)command;
        // The handler is resolved inside the innermost delegate, so a missing registration throws
        // HandlerNotFoundException only when that delegate runs, after outer behaviours have
        // started. The handler and pipeline receive the token that TrackStream hands in.
        return DispatchTrace.TrackStream<TItem>("command", typeof(TCommand), token => StreamPipeline.Open<TCommand, TItem>(
            typedCommand,
            services,
            () => (services.GetService<IStreamCommandHandler<TCommand, TItem>>()
                   ?? throw new HandlerNotFoundException(typeof(IStreamCommandHandler<TCommand, TItem>))).Handle(typedCommand, token),
            token), cancellationToken);
    }
}
