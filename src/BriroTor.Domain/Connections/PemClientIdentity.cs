namespace BriroTor.Domain.Connections;

/// <summary>
/// A certificate held apart from its key, in PEM files, by path.
/// </summary>
public sealed record PemClientIdentity : ClientIdentity
{
    /// <summary>The PEM file the certificate is in.</summary>
    public required string CertificateFile { get; init; }

    /// <summary>The PEM file the private key is in.</summary>
    public required string KeyFile { get; init; }

    /// <summary>Whether the key in it is encrypted.</summary>
    public required bool KeyHasPassword { get; init; }

    /// <inheritdoc />
    public override ClientIdentityKind Kind => ClientIdentityKind.Pem;

    /// <inheritdoc />
    public override bool HasPassword => KeyHasPassword;

    /// <inheritdoc />
    public override IReadOnlyList<string> Files => [CertificateFile, KeyFile];
}
