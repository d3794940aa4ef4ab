namespace Jalronor.Sdk.Application.Pipeline;

/// <summary>
/// One behaviour on the way to a request handler — the cross-cutting part that is the same for
/// every request: when it runs, how often it runs, what it runs inside and around.
///
/// <para>
/// Behaviours form a pipeline: each one decides whether to go any further by calling the next
/// phase it is handed — the next behaviour, or the handler itself.
/// </para>
///
/// <para>
/// Behaviours are open generics: one registration, <c>typeof(MyMiddleware&lt;,&gt;)</c>, serves
/// every request of that kind.
/// </para>
/// </summary>
/// <typeparam name="TRequest">The request the next phase answers.</typeparam>
/// <typeparam name="TResponse">What it answers with — a response, or nothing, as the kind dictates.</typeparam>
public interface IPipelineBehavior<in TRequest, TResponse> where TRequest : notnull
{
    /// <summary>
    /// Runs the behaviour. Returns what the next phase answered, or an answer of its own in place
    /// of it — still the same type of answer the request asked for, which is how a behaviour
    /// short-circuits a request it refuses without ever invoking the handler. Throwing from here
    /// fails the request with that exception.
    /// </summary>
    Task<TResponse> HandleAsync(
        TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken);
}
