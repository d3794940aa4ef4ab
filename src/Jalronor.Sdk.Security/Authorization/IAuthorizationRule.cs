namespace Jalronor.Sdk.Security.Authorization;

using Jalronor.Sdk.Domain;

/// <summary>
/// One rule that decides whether a request may be handled.
/// </summary>
/// <typeparam name="TRequest">The request type the rule decides.</typeparam>
public interface IAuthorizationRule<in TRequest>
{
    /// <summary>
    /// Decides the request.
    /// </summary>
    /// <param name="request">The request about to be handled.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A successful result when the request may be handled; otherwise the reason it may not.</returns>
    Task<Result> DecideAsync(TRequest request, CancellationToken cancellationToken);
}
