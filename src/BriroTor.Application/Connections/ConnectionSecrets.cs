using System;
using System.Collections.Generic;

using Jalronor.Sdk.Domain.Identifiers;

using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// Names the credential-store keys where connection secrets are kept.
/// </summary>
/// <remarks>
/// Everything for one connection is under the same <c>connection/&lt;id&gt;/</c>
/// prefix, followed by the field.
/// </remarks>
public static class ConnectionSecrets
{   
    /// <summary>
    /// Returns the store key of the SASL password of a connection whose key is its
    /// identifier.
    /// </summary>
    public static string PasswordOf(ConnectionId id) => $"connection/{id.ToCanonicalString()}/password";

    /// <summary>
    /// Returns the store key of the key-file password of the connection whose
    /// identifier is <paramref name="id"/>.
    /// </summary>
    public static string KeyPasswordOf(ConnectionId id) => $"connection/{id.ToCanonicalString()}/key-password";

    /// <summary>
    /// Returns the store key of the OAuth client secret of the connection whose
    /// identifier is <paramref name="id"/>.
    /// </summary>
    public static string OAuthClientSecretOf(ConnectionId id) =>
        $"connection/{id.ToCanonicalString()}/oauth-client-secret";

    /// <summary>
    /// Returns the store key of the SSH tunnel's password secret of a connection
    /// whose key is its identifier.
    /// </summary>
    public static string SshPasswordOf(ConnectionId id) => $"connection/{id.ToCanonicalString()}/ssh-password";

    /// <summary>
    /// Returns the store key of the SSH tunnel's key-file passphrase of a
    /// connection whose key is its identifier.
    /// </summary>
    public static string SshKeyPassphraseOf(ConnectionId id) =>
        $"connection/{id.ToCanonicalString()}/ssh-key-passphrase";

    /// <summary>
    /// Returns the store key of the connection's only secret of this kind.
    /// </summary>
    public static string KeyOf(ConnectionId id, ConnectionSecret secret) =>
        secret switch
        {
            ConnectionSecret.Password => PasswordOf(id),
            ConnectionSecret.KeyPassword => KeyPasswordOf(id),
            ConnectionSecret.ClientSecret => OAuthClientSecretOf(id),
            ConnectionSecret.SshPassword => SshPasswordOf(id),
            ConnectionSecret.SshKeyPassphrase => SshKeyPassphraseOf(id),
            _ => throw new ArgumentOutOfRangeException(nameof(secret), secret, "The secret is not one Garvotec knows."),
        };

    /// <summary>
    /// Returns every credential-store key a connection may hold a secret under.
    /// </summary>
    public static IReadOnlyList<string> AllOf(ConnectionId id) =>
        [
            PasswordOf(id), KeyPasswordOf(id), OAuthClientSecretOf(id),
            SshPasswordOf(id), SshKeyPassphraseOf(id),
        ];
}
