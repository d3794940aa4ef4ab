namespace BriroTor.Domain.Connections;

/// <summary>
/// A certificate and its key held together in one PKCS#12 file, by path.
/// </summary>
public sealed record Pkcs12ClientIdentity : ClientIdentity
{
    /// <summary>The keystore file.</summary>
    public required string KeystoreFile { get; init; }

    /// <summary>Whether the keystore is encrypted.</summary>
    public required bool KeystoreHasPassword { get; init; }

    /// <inheritdoc />
    public override ClientIdentityKind Kind => ClientIdentityKind.Pkcs12;

    /// <inheritdoc />
    public override bool HasPassword => KeystoreHasPassword;

    /// <inheritdoc />
    public override IReadOnlyList<string> Files => [KeystoreFile];
}
