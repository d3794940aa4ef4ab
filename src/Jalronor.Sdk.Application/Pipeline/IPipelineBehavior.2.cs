namespace Jalronor.Sdk.Application.Pipeline;

/// <summary>
/// A cross-cutting behavior that wraps command/query handler execution. Mediator
/// is the single composition point: handlers never reference these directly.
/// </summary>
/// <typeparam name="TRequest">The command/query type.</typeparam>
/// <typeparam name="TResponse">The handler response type.</typeparam>
public interface IPipelineBehavior<TRequest, TResponse>
{
    /// <summary>
    /// Wraps the handler invocation.
    /// </summary>
    /// <param name="request">The command/query.</param>
    /// <param name="next">The next step in the pipeline (eventually the handler).</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>The handler's response.</returns>
    System.Threading.Tasks.Task<TResponse> HandleAsync(
        TRequest request,
        RequestHandlerDelegate<TResponse> next,
        System.Threading.CancellationToken cancellationToken);
}
