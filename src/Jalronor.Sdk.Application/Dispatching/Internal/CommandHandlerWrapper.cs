using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Pipeline;
using Jalronor.Sdk.Application.Telemetry;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Application.Dispatching.Internal;

/// <summary>
/// Non-generic base used by <c>Dispatcher</c> to drive command handling without a returned value.
/// </summary>
internal abstract class CommandHandlerWrapperBase
{
    public abstract Task HandleAsync(ICommand command, IServiceProvider services, CancellationToken cancellationToken);
}

/// <summary>
/// Base used by <c>Dispatcher</c> to drive command handling with a returned value.
/// </summary>
internal abstract class CommandHandlerWrapperBase<TResponse>
{
    public abstract Task<TResponse> HandleAsync(ICommand<TResponse> command, IServiceProvider services, CancellationToken cancellationToken);
}

/// <summary>
/// Wraps a command/response handler invocation with its registered pipeline behaviours.
/// </summary>
internal sealed class CommandHandlerWrapper<TCommand, TResponse> : CommandHandlerWrapperBase<TResponse>
    where TCommand : ICommand<TResponse>
{
    public override Task<TResponse> HandleAsync(ICommand<TResponse> command, IServiceProvider services, CancellationToken cancellationToken)
    {
        var typedCommand = (TCommand)command;
        // The handler is resolved only when the innermost delegate runs, so a behaviour that
        // short-circuits never triggers HandlerNotFoundException.
        static RequestHandlerDelegate<TResponse> BuildInner(IServiceProvider services, TCommand request, CancellationToken token) =>
            () => (services.GetService<ICommandHandler<TCommand, TResponse>>()
                   ?? throw new HandlerNotFoundException(typeof(ICommandHandler<TCommand, TResponse>))).HandleAsync(request, token);

        var inner = BuildInner(services, typedCommand, cancellationToken);
        // Reversing before folding makes the first registered behaviour the outermost one: with
        // behaviours A then B, the call order is A, B, handler.
        var pipeline = services.GetServices<IPipelineBehavior<TCommand, TResponse>>()
            .Reverse()
            .Aggregate(inner, (next, behavior) => () => behavior.HandleAsync(typedCommand, next, cancellationToken));

        // Tracing wraps the whole pipeline, so time spent in behaviours and any exception they
        // throw are included in the traced call.
        return DispatchTrace.TrackAsync("command", typeof(TCommand), () => pipeline());
    }
}

/// <summary>
/// Wraps a command handler invocation for commands that do not return a value (returns <see cref="Unit"/> through the pipeline).
/// </summary>
internal sealed class CommandHandlerWrapper<TCommand> : CommandHandlerWrapperBase
#pragma warning disable RCS1046
    where TCommand : ICommand
#pragma warning restore RCS1046
{
    public override async Task HandleAsync(ICommand command, IServiceProvider services, CancellationToken cancellationToken)
    {
        var typedCommand = (TCommand)command;
        // Commands without a result run through the same IPipelineBehavior shape as result
        // commands by returning Unit, so one behaviour type can cover both.
        RequestHandlerDelegate<Unit> inner = async () =>
        {
            await (services.GetService<ICommandHandler<TCommand>>()
                   ?? throw new HandlerNotFoundException(typeof(ICommandHandler<TCommand>))).HandleAsync(typedCommand, cancellationToken);
            return Unit.Value;
        };

        // Only behaviours registered for the Unit response apply here; behaviours for other
        // response types do not run.
        var pipeline = services.GetServices<IPipelineBehavior<TCommand, Unit>>()
            .Reverse()
            .Aggregate(inner, (next, behavior) => () => behavior.HandleAsync(typedCommand, next, cancellationToken));

        await DispatchTrace.TrackAsync("command", typeof(TCommand), () => pipeline());
    }
}
