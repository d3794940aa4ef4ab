namespace BriroTor.Domain.Connections;

/// <summary>
/// The operator's answer to "is this connection encrypted, and what does it prove":
/// a trusted CA, and possibly a client identity (for servers that ask for one).
/// </summary>
public sealed record TlsChoice
{
	/// <summary>The CA certificate file (PEM) — a PATH, not the certificate.</summary>
	public string CaFile { get; init; }

	/// <summary>Whether and how the connection proves its identity.</summary>
	public ClientIdentityKind Identity { get; init; }

	/// <summary>PEM certificate file, when <see cref="Identity"/> is <see cref="ClientIdentityKind.Pem"/>.</summary>
	public string? CertificateFile { get; init; }

	/// <summary>PEM key file, when <see cref="Identity"/> is <see cref="ClientIdentityKind.Pem"/>.</summary>
	public string? KeyFile { get; init; }

	/// <summary>Keystore file, when <see cref="Identity"/> is <see cref="ClientIdentityKind.Pkcs12"/>.</summary>
	public string? KeystoreFile { get; init; }

	/// <summary>
	/// True when the operator GAVE a key password for the key file or keystore the
	/// <see cref="Identity"/> names. A PRESENCE FLAG, deliberately — the value itself
	/// is not held here.
	/// </summary>
	public bool KeyPasswordGiven { get; init; }
}
