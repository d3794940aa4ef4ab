// Stand-in for the Jalronor account service: one session signed in on the stand-in's account.
namespace Stubs.AccountService;

/// <summary>One signed-in session: its tokens, its id and when its access token expires.</summary>
public sealed record HeldSession(string AccessToken, string RefreshToken, Guid SessionId, DateTimeOffset ExpiresAt);
