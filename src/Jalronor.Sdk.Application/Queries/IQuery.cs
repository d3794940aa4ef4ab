namespace Jalronor.Sdk.Application.Queries;

/// <summary>
/// Marks a query that produces no response; its handler is an
/// <see cref="Handlers.IQueryHandler{TQuery}"/>.
/// </summary>
public interface IQuery;

/// <summary>
/// Marks a query that produces a response; its handler is an
/// <see cref="Handlers.IQueryHandler{TQuery, TResponse}"/>.
/// </summary>
/// <typeparam name="TResponse">The response produced.</typeparam>
public interface IQuery<TResponse>;
