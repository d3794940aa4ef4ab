namespace Jalronor.Sdk.Application.Pipeline;

/// <summary>
/// The next phase on the way to a request handler — what a behaviour chooses to call: either the
/// next behaviour down the chain, or the handler itself. Calling it more than once is how a
/// behaviour runs the request again; never calling it is how it stops the request without the
/// handler ever seeing it.
/// </summary>
/// <typeparam name="TResponse">What the next phase answers with.</typeparam>
public delegate Task<TResponse> RequestHandlerDelegate<TResponse>();
