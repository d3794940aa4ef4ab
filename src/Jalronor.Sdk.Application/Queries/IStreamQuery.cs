namespace Jalronor.Sdk.Application.Queries;

/// <summary>
/// Marks a query that produces a bounded sequence of items; its handler is an
/// <see cref="Handlers.IStreamQueryHandler{TQuery, TItem}"/>.
/// </summary>
/// <typeparam name="TItem">The item type of the sequence.</typeparam>
public interface IStreamQuery<TItem>;
