namespace Jalronor.Sdk.Application.Pipeline;

/// <summary>
/// Represents the next step in the dispatch pipeline.
/// </summary>
/// <typeparam name="TResponse">The response type.</typeparam>
/// <returns>A task producing the response.</returns>
public delegate System.Threading.Tasks.Task<TResponse> RequestHandlerDelegate<TResponse>();
