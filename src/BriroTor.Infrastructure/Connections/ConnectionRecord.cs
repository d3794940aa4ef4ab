using System.Collections.Generic;
using System.Text.Json.Serialization;
using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Connections;

/// <summary>
/// On-disk shape of a saved connection. Deliberately DTO-shaped (payload-
/// agnostic, applicable to every protocol) rather than a discriminated union:
/// connections.json is hand-editable, and a flat record keeps that editable
/// without a schema for each kind.
/// <para>
/// Secrets never live here. Passwords / passphrases are keychain accounts.
/// The corresponding path fields are what appear in connections.json.
/// <see cref="MissingSecrets"/> carries the
/// <see cref="ConnectionSecret"/> slots a connection is missing so the UI can
/// prompt.
/// </para>
/// </summary>
internal sealed record ConnectionRecord
{
    /// <summary>
    /// Every field is nullable, so a key left out of a hand-edited entry reads back as null. That
    /// keeps "not set" apart from an enum's zero value or an empty string.
    /// </summary>
    public string? Id { get; init; }
    public string? Name { get; init; }
    public string? BootstrapServers { get; init; }
    public SecurityProtocol? SecurityProtocol { get; init; }
    public SaslMechanism? SaslMechanism { get; init; }
    /// <summary>
    /// The username is kept here in plain text. Only its password sits in the keychain, flagged by
    /// HasPassword.
    /// </summary>
    public string? Username { get; init; }
    /// <summary>True if a SASL password is stored in the keychain. The
    /// password itself never lands in this file.</summary>
    public bool HasPassword { get; init; }
    /// <summary>
    /// These four hold file paths, not key material. The keystore passphrase is tracked only
    /// through HasKeyPassword below.
    /// </summary>
    public string? CaFile { get; init; }
    public string? ClientCertificate { get; init; }
    public string? ClientKey { get; init; }
    public string? Keystore { get; init; }
    /// <summary>True if a keystore passphrase is stored in the keychain.</summary>
    public bool HasKeyPassword { get; init; }
    public string? TokenEndpoint { get; init; }
    public string? ClientId { get; init; }
    public string? Scope { get; init; }
    public string? Extensions { get; init; }
    /// <summary>
    /// This names an AWS profile rather than holding credentials.
    /// </summary>
    public string? AwsRegion { get; init; }
    public string? AwsProfile { get; init; }
    public string? KerberosServiceName { get; init; }
    public string? KerberosPrincipal { get; init; }
    /// <summary>
    /// This is a path to a keytab file, like the certificate fields above.
    /// </summary>
    public string? KerberosKeytab { get; init; }
    /// <summary>SSH-tunnel configuration. <c>null</c> means no tunnel — the
    /// connection dials <see cref="BootstrapServers"/> directly.</summary>
    public TunnelRecord? SshTunnel { get; init; }
    /// <summary>
    /// The connection's conditionally-required secret slots that are NOT
    /// satisfied, so the UI must prompt. An empty / null list means the
    /// connection is fully satisfied. Passwords and key material are NEVER on
    /// this record.
    /// </summary>
    public IReadOnlyList<ConnectionSecret>? MissingSecrets { get; init; }
    /// <summary>Optional human-readable grouping label the user assigns to
    /// this connection (e.g. "Playground"). <c>null</c> / empty means the
    /// connection is un-filed. Purely cosmetic organisation metadata — never a
    /// secret.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string? Folder { get; init; }
    /// <summary>Whether the user has pinned this connection. Drives the
    /// Favourites group pinned above <see cref="Folder"/> groups.</summary>
    public bool Favorite { get; init; }
}
