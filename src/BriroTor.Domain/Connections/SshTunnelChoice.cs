namespace BriroTor.Domain.Connections;

/// <summary>
/// SSH tunneling of a consumer connection, as the operator chose it. The secrets
/// themselves — the password and the key passphrase — are not held here: the record
/// keeps the non-secret settings plus a <i>presence flag</i> for each secret ("the
/// operator did give one"), and the host key fingerprint the operator expects, if any.
/// </summary>
public sealed record SshTunnelChoice
{
	/// <summary>The SSH server — a host name or an address, as typed.</summary>
	public string Host { get; init; }

	/// <summary>The SSH port as given.</summary>
	public string Port { get; init; }

	/// <summary>The account to sign in as.</summary>
	public string Username { get; init; }

	/// <summary>How the account proves itself.</summary>
	public SshAuthentication Authentication { get; init; }

	/// <summary>True when the operator gave a password — presence only.</summary>
	public bool PasswordGiven { get; init; }

	/// <summary>The private-key FILE, when one was given. A PATH, not key
	/// material.</summary>
	public string? KeyFile { get; init; }

	/// <summary>True when the operator gave a key passphrase — presence only.</summary>
	public bool PassphraseGiven { get; init; }

	/// <summary>The SSH server fingerprint the operator expects. It is a PINNED
	/// EXPECTATION, not live evidence, so the value may be wrong.
	/// <see langword="null"/> when none was given.</summary>
	public string? HostKeyFingerprint { get; init; }
}
