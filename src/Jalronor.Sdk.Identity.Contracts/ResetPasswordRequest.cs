namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>Request to spend a password-reset token and set a new password.</summary>
/// <remarks>
/// Both fields ride the body, never the query string — either alone is meant-to-be-secret input, and
/// would land in an access log if it travelled in a URL (<see cref="GoogleCallbackRequest"/> makes the
/// same call for the same reason).
/// </remarks>
public sealed record ResetPasswordRequest
{
    /// <summary>The same token <see cref="RequestPasswordResetRequest"/> produced, mailed to the person.</summary>
    public string Token { get; init; }

    /// <summary>The new password.</summary>
    public string Password { get; init; }

    /// <summary>
    /// Both fields are masked, not just Password: the token alone is secret input, and printing it
    /// would leak what keeping it out of URLs protects.
    /// </summary>
    public override string ToString() => $"{nameof(ResetPasswordRequest)} {{ {nameof(Token)} = ********, {nameof(Password)} = ******** }}";
}
