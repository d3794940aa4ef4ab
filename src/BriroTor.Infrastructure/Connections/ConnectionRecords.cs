namespace BriroTor.Infrastructure.Connections;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using BriroTor.Application.Connections;
using BriroTor.Domain.Connections;

using Jalronor.Sdk.Domain.Identifiers;
using System.Linq;

internal static class ConnectionRecords
{
    // Maps a domain connection onto its stored record; an empty set of missing
    // secrets is kept as absent.
    public static ConnectionRecord Of(ClusterConnection connection)
    {
        return new ConnectionRecord
        {
            Id = connection.Id.ToCanonicalString(),
            Name = connection.Name.Value,
            BootstrapServers = connection.Servers.Normalized,
            SecurityProtocol = connection.Security.Protocol,
            SaslMechanism = connection.Security.Mechanism,
            Username = connection.Security.Username,
            HasPassword = connection.HasPassword,
            CaFile = connection.Security.Tls?.CaFile,
            ClientCertificate = (connection.Security.Tls?.Identity as PemClientIdentity)?.CertificateFile,
            ClientKey = (connection.Security.Tls?.Identity as PemClientIdentity)?.KeyFile,
            Keystore = (connection.Security.Tls?.Identity as Pkcs12ClientIdentity)?.KeystoreFile,
            HasKeyPassword = connection.Security.Tls?.Identity.HasPassword ?? false,
            TokenEndpoint = connection.Security.OAuth?.TokenEndpoint.OriginalString,
            ClientId = connection.Security.OAuth?.ClientId,
            Scope = connection.Security.OAuth?.Scope,
            Extensions = connection.Security.OAuth?.Extensions,
            AwsRegion = connection.Security.AwsIam?.Region,
            AwsProfile = connection.Security.AwsIam?.Profile,
            KerberosServiceName = connection.Security.Kerberos?.ServiceName,
            KerberosPrincipal = connection.Security.Kerberos?.Principal,
            KerberosKeytab = connection.Security.Kerberos?.Keytab,
            SshTunnel = connection.Tunnel is { } tunnel
                ? new TunnelRecord
                {
                    Host = tunnel.Host,
                    Port = tunnel.Port,
                    Username = tunnel.Username,
                    Authentication = tunnel.Authentication,
                    KeyFile = tunnel.KeyFile,
                    KeyHasPassphrase = tunnel.KeyHasPassphrase,
                    HostKeyFingerprint = tunnel.HostKeyFingerprint,
                }
                : null,
            MissingSecrets = connection.MissingSecrets.Count == 0 ? null : connection.MissingSecrets,
            Folder = connection.Folder?.Value,
            Favorite = connection.Favorite,
        };
    }

    // Reads a stored record back into a domain connection, through the same checks a connection
    // typed into the dialog passes; an entry they refuse, or without an id, name, servers or
    // protocol, yields none.
    public static bool TryRead(ConnectionRecord record, [NotNullWhen(true)] out ClusterConnection? connection)
    {
        connection = null;
        if (!ConnectionId.TryParse(record.Id, null, out var id)
            || !ConnectionName.TryParse(record.Name, out var name, out _)
            || !BootstrapServers.TryParse(record.BootstrapServers ?? string.Empty, out var servers, out _)
            || record.SecurityProtocol is not { } protocol || !Enum.IsDefined(protocol))
        {
            return false;
        }

        // A secret still missing was given as far as the checks go: the connection keeps it as a
        // slot to prompt for, as the record that was written said.
        var missing = record.MissingSecrets ?? [];
        if (!ConnectionSecurity.TryCreate(
                protocol, record.SaslMechanism, record.Username,
                record.HasPassword || missing.Contains(ConnectionSecret.Password),
                TlsOf(record, missing), OAuthOf(record), AwsIamOf(record), KerberosOf(record),
                out var security, out _))
        {
            return false;
        }

        // A blank folder is un-filed, as the record's comment has it.
        FolderName.TryParse(record.Folder, out var folder, out _);
        TryReadTunnel(record.SshTunnel, protocol, missing, out var tunnel);
        connection = new ClusterConnection
        {
            Id = id,
            Name = name,
            Servers = servers,
            Security = security,
            HasPassword = record.HasPassword,
            Tunnel = tunnel,
            Folder = folder,
            Favorite = record.Favorite,
            MissingSecrets = missing,
        };
        return true;
    }

    // Builds the domain's `TlsChoice` from a record; a record naming both a PEM
    // identity and a keystore yields no choice.
    private static TlsChoice? TlsOf(ConnectionRecord record, IReadOnlyList<ConnectionSecret> missing)
    {
        // Either PEM half alone marks a PEM identity; the check for the missing half is left to
        // the domain choice.
        var pemIdentity = record.ClientCertificate is not null || record.ClientKey is not null;
        var keystoreIdentity = record.Keystore is not null;
        // A record naming both a PEM identity and a keystore yields no choice at all, so neither
        // identity is picked over the other.
        if (pemIdentity && keystoreIdentity)
        {
            return null; // both kinds are half-configuration, whatever their halves
        }

        return new TlsChoice
        {
            CaFile = record.CaFile,
            Identity = pemIdentity ? ClientIdentityKind.Pem
                : keystoreIdentity ? ClientIdentityKind.Pkcs12
                : ClientIdentityKind.None,
            CertificateFile = record.ClientCertificate,
            KeyFile = record.ClientKey,
            KeystoreFile = record.Keystore,
            KeyPasswordGiven = record.HasKeyPassword || missing.Contains(ConnectionSecret.KeyPassword),
        };
    }

    // A stored tunnel becomes a domain tunnel only when its authentication and
    // port are present and the authentication is a known value.
    private static bool TryReadTunnel(TunnelRecord? kept, SecurityProtocol protocol, IReadOnlyList<ConnectionSecret> missing, [NotNullWhen(true)] out SshTunnel? tunnel)
    {
        tunnel = null;
        // A tunnel record without an authentication kind or port, or with an authentication value
        // outside the enum (as from an edited or newer file), is dropped rather than guessed at;
        // the caller sees false and a null tunnel.
        if (kept is not { Authentication: { } authentication, Port: { } port } || !Enum.IsDefined(authentication))
        {
            return false;
        }
        // The port is handed over as invariant-culture text because the choice carries it as
        // entered text, so reading goes through the same validation as user input. PasswordGiven
        // is forced true because stored records keep no password flag for tunnels.
        return SshTunnel.TryCreate(new SshTunnelChoice
        {
            Host = kept.Host,
            Port = port.ToString(CultureInfo.InvariantCulture),
            Username = kept.Username,
            Authentication = authentication,
            PasswordGiven = true,
            KeyFile = kept.KeyFile,
            PassphraseGiven = kept.KeyHasPassphrase || missing.Contains(ConnectionSecret.SshKeyPassphrase),
            HostKeyFingerprint = kept.HostKeyFingerprint,
        }, protocol, out tunnel, out _);
    }

    /// <summary>
    /// The client secret is never stored in the record, so it is taken as given when reading back.
    /// </summary>
    private static OAuthChoice? OAuthOf(ConnectionRecord record) => new()
        {
            TokenEndpoint = record.TokenEndpoint,
            ClientId = record.ClientId,
            Scope = record.Scope,
            Extensions = record.Extensions,
            ClientSecretGiven = true,
        };

    private static KerberosChoice? KerberosOf(ConnectionRecord record) => new()
        {
            ServiceName = record.KerberosServiceName,
            Principal = record.KerberosPrincipal,
            Keytab = record.KerberosKeytab,
        };

    private static AwsIamChoice? AwsIamOf(ConnectionRecord record) => new()
        {
            Region = record.AwsRegion,
            Profile = record.AwsProfile,
        };
}
