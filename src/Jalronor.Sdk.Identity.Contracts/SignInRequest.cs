namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>Request to sign in as a person with an email and password.</summary>
/// <remarks>
/// Deliberately "in" where <see cref="SignUpRequest"/> says "up" — the contracts project has carried
/// this <c>SignIn</c>/<c>SignUp</c> pairing from the start; it names two distinct HTTP actions and is
/// not a typo to be corrected.
/// </remarks>
public sealed record SignInRequest
{
    public string Email { get; init; }
    public string Password { get; init; }

    /// <summary>
    /// The mask is a constant, so no value of Password can ever appear in the printed form.
    /// </summary>
    public override string ToString() => $"{nameof(SignInRequest)} {{ {nameof(Email)} = {Email}, {nameof(Password)} = {SecretMask.Value} }}";
}
