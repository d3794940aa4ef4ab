using Jalronor.Sdk.Application.Commands;

namespace Jalronor.Sdk.Application.Handlers;

/// <summary>
/// Handles a command that produces no response.
/// </summary>
/// <typeparam name="TCommand">The command type it handles.</typeparam>
public interface ICommandHandler<TCommand>
    where TCommand : ICommand
{
    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="command">The command.</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>A task that completes when the command has been handled.</returns>
    System.Threading.Tasks.Task HandleAsync(
        TCommand command,
        System.Threading.CancellationToken cancellationToken);
}

/// <summary>
/// Handles a command that produces a response.
/// </summary>
/// <typeparam name="TCommand">The command type it handles.</typeparam>
/// <typeparam name="TResponse">The response produced.</typeparam>
public interface ICommandHandler<TCommand, TResponse>
    where TCommand : ICommand<TResponse>
{
    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="command">The command.</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>A task producing the response.</returns>
    System.Threading.Tasks.Task<TResponse> HandleAsync(
        TCommand command,
        System.Threading.CancellationToken cancellationToken);
}
