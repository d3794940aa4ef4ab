namespace Jalronor.Sdk.Security.Tokens;

/// <summary>
/// A host's signing key, and the bearer tokens it signs with it.
/// </summary>
public interface IAccessTokenIssuer
{
    /// <summary>
    /// Signs a bearer token.
    /// </summary>
    /// <param name="request">What the token is to carry.</param>
    /// <returns>The signed token.</returns>
    AccessToken Issue(AccessTokenRequest request);
}
