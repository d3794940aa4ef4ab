namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Set a password credential.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Platform)]
public sealed record SetPasswordRequest
{
    /// <summary>The credential's declared kind — must be admissible by the horizon.</summary>
    public required string Kind { get; init; }

    /// <summary>The plaintext password — stored as a digest.</summary>
    public required string Password { get; init; }

    /// <summary>When true, any prior password credential for the subject is superseded.</summary>
    public bool Supersede { get; init; }

    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("Kind = ").Append(Kind);
        builder.Append(", Password = ").Append(SecretMask.Value);
        builder.Append(", Supersede = ").Append(Supersede);
        return true;
    }
}

/// <summary>
/// Begin a password-reset exchange.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Platform)]
public sealed record ForgotPasswordRequest
{
    /// <summary>The account's email.</summary>
    public required string Email { get; init; }
}

/// <summary>
/// Consume a reset's confirmation credential and replace the password.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Platform)]
public sealed record ResetPasswordRequest
{
    /// <summary>The single-use credential minted at issuance.</summary>
    public required string Credentials { get; init; }

    /// <summary>The new password.</summary>
    public required string NewPassword { get; init; }
}
