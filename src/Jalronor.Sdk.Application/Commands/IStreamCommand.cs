namespace Jalronor.Sdk.Application.Commands;

/// <summary>
/// Marks a command that produces a bounded sequence of items as it goes; its handler is an
/// <see cref="Handlers.IStreamCommandHandler{TCommand, TItem}"/>.
/// </summary>
/// <typeparam name="TItem">The item type of the sequence.</typeparam>
public interface IStreamCommand<TItem>;
