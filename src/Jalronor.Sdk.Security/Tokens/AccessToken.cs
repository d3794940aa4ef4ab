namespace Jalronor.Sdk.Security.Tokens;

/// <summary>
/// A signed bearer token, as an <see cref="IAccessTokenIssuer"/> issues it.
/// </summary>
/// <remarks>Nothing here reads a token's parts yet, so it declares none.</remarks>
public sealed record AccessToken;
