using System.Diagnostics.CodeAnalysis;

namespace BriroTor.Domain.Connections;

/// <summary>
/// The TLS part of a <b>consumer</b> connection: the CA the broker is verified with,
/// and the identity the connection proves itself with.
/// </summary>
public sealed record TlsSettings
{
	/// <summary>TLS with the local system's trust: no CA file given, no client
	/// identity supplied.</summary>
	public static TlsSettings OfTheSystem { get; } =
		new() { CaFile = null, Identity = ClientIdentity.None };

	/// <summary>The CA certificate file (PEM) the connection verifies the broker with,
	/// or <see langword="null"/> when none is configured.</summary>
	public required string? CaFile { get; init; }

	/// <summary>How the connection proves its own identity to the broker.</summary>
	public required ClientIdentity Identity { get; init; }

	/// <summary>
	/// The files this setting refers to: the CA (when one is configured) and any
	/// client identity's parts.
	/// </summary>
	public IReadOnlyList<string> Files =>
		[.. (CaFile is not null ? [CaFile] : Array.Empty<string>()), .. Identity.Files];
}
