namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>Request to start a password reset for <see cref="Email"/>.</summary>
/// <remarks>
/// <see cref="Email"/> is the same <c>Email</c> value <see cref="SignInRequest"/> carries, so the one
/// local-part-preserving normalization applies as-is — since local parts are case-sensitive, a second
/// normalization of the same address could disagree about which account it names, which would be a
/// bug in its own right and would make the two endpoints behave differently for the same input.
/// </remarks>
public sealed record RequestPasswordResetRequest
{
    /// <summary>
    /// Must stay the same value SignInRequest.Email carries, so both endpoints normalize one
    /// address one way. The default record printing shows it in clear.
    /// </summary>
    public string Email { get; init; }
}
