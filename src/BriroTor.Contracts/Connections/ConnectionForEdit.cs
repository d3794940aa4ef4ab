namespace BriroTor.Contracts.Connections;

/// <summary>
/// A connection loaded for editing: every value the connection carries.
/// </summary>
/// <remarks>
/// <para>
/// Nothing here is a masked form. A password held in the vault comes back as the password, ready to edit, and the
/// SSH password comes back with it. A secret the connection needs but that is not in the vault comes back empty and
/// is named in <see cref="MissingSecrets"/> instead.
/// </para>
/// <para>
/// <see cref="ToString"/> leaves every secret out, so the value can be logged safely.
/// </para>
/// </remarks>
public sealed record ConnectionForEdit
{
    /// <summary>Which connection this is.</summary>
    public required Guid Id { get; init; }

    public required string Name { get; init; }

    public required string Servers { get; init; }

    public required ConnectionProtocol Protocol { get; init; }

    /// <summary>Which authentication mechanism this connection uses; null for a connection that needs none.</summary>
    public ConnectionMechanism? Mechanism { get; init; }

    /// <summary>
    /// Not a secret, so ToString prints it.
    /// </summary>
    public string? Username { get; init; }

    /// <summary>The password itself, recovered from the vault; empty when no password was ever stored.</summary>
    public required string Password { get; init; }

    public ConnectionTls? Tls { get; init; }

    /// <summary>The key's own password, when one is stored.</summary>
    public string KeyPassword { get; init; } = string.Empty;

    /// <summary>
    /// The client secret lives in ClientSecret rather than in this record, because ToString prints
    /// OAuth in full.
    /// </summary>
    public ConnectionOAuth? OAuth { get; init; }

    /// <summary>
    /// A secret: left out of ToString, and empty rather than null when not stored.
    /// </summary>
    public string ClientSecret { get; init; } = string.Empty;

    public ConnectionAwsIam? AwsIam { get; init; }

    public ConnectionKerberos? Kerberos { get; init; }

    /// <summary>
    /// The SSH secrets sit apart in SshPassword and SshKeyPassphrase, because ToString prints
    /// Tunnel in full.
    /// </summary>
    public ConnectionSshTunnel? Tunnel { get; init; }

    /// <summary>
    /// A secret: left out of ToString. Defaults to empty, so it is never null.
    /// </summary>
    public string SshPassword { get; init; } = string.Empty;

    /// <summary>
    /// A secret: left out of ToString. Defaults to empty, so it is never null.
    /// </summary>
    public string SshKeyPassphrase { get; init; } = string.Empty;

    /// <summary>Describes the connection without any of its secrets.</summary>
    public override string ToString()
        => $"{nameof(ConnectionForEdit)} {{ {nameof(Id)} = {Id}, {nameof(Name)} = {Name}, {nameof(Servers)} = {Servers}, {nameof(Protocol)} = {Protocol}, {nameof(Mechanism)} = {Mechanism}, {nameof(Username)} = {Username}, {nameof(Tls)} = {Tls}, {nameof(OAuth)} = {OAuth}, {nameof(AwsIam)} = {AwsIam}, {nameof(Kerberos)} = {Kerberos}, {nameof(Tunnel)} = {Tunnel} }}";

    /// <summary>The secrets this connection needs that are not in the vault.</summary>
    public IReadOnlyList<ConnectionField> MissingSecrets { get; init; } = Array.Empty<ConnectionField>();
}
