namespace Jalronor.Sdk.Security.Tokens;

/// <summary>
/// What a bearer token is to carry, as an <see cref="IAccessTokenIssuer"/> is asked for one.
/// </summary>
/// <remarks>Nothing here builds a request's parts yet, so it declares none.</remarks>
public sealed record AccessTokenRequest;
