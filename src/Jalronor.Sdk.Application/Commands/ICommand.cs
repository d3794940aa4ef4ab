namespace Jalronor.Sdk.Application.Commands;

/// <summary>
/// Marks a command that produces no response; its handler is an
/// <see cref="Handlers.ICommandHandler{TCommand}"/>.
/// </summary>
public interface ICommand;

/// <summary>
/// Marks a command that produces a response; its handler is an
/// <see cref="Handlers.ICommandHandler{TCommand, TResponse}"/>.
/// </summary>
/// <typeparam name="TResponse">The response produced.</typeparam>
public interface ICommand<TResponse>;
