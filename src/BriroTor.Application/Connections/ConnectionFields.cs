using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Jalronor.Sdk.Domain;

using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// Reads what the edit form and the setup form submit into domain values, refusing
/// each one it cannot read into a <see cref="ConnectionRefusal"/>.
/// </summary>
/// <remarks>
/// The two forms submit the same groups of fields, and the combinations that are
/// refused are the same whichever form submitted them.
/// </remarks>
internal static class ConnectionFields
{
    /// <summary>
    /// Returns the tunnel read from what was submitted, or <see langword="null"/>
    /// when none was configured; whatever keeps it from being read is added to
    /// <paramref name="refusals"/>.
    /// </summary>
    public static SshTunnel? ReadTunnel(
        ConnectionProtocol protocol,
        ConnectionSshTunnel? tunnel,
        string? password,
        string? passphrase,
        List<Error> refusals)
    {
        // A tunnel that was not configured gives null without a refusal.
        if (tunnel is null) return null;

        // A refused tunnel also returns null, so a caller tells the two cases apart by the
        // refusals, not by the result.
        if (!SshTunnel.TryCreate(ConnectionTranslation.TunnelChoice(tunnel, password, passphrase),
                ConnectionTranslation.Protocol(protocol), out var created, out var refused))
            refusals.AddRange(refused);

        return created;
    }

    /// <summary>
    /// Returns the values read from what a form submitted, with a refusal for each
    /// that could not be read or whose name another saved connection already has.
    /// </summary>
    public static async Task<ReadFields> ReadAsync(
        IConnectionRepository connections,
        ConnectionId? editing,
        string name,
        string servers,
        ConnectionProtocol protocol,
        ConnectionMechanism? mechanism,
        string? username,
        string? password,
        ConnectionTls tls,
        string? keyPassword,
        ConnectionOAuth oauth,
        string? clientSecret,
        ConnectionAwsIam awsIam,
        ConnectionKerberos kerberos,
        ConnectionSshTunnel? tunnel,
        string? sshPassword,
        string? sshKeyPassphrase,
        CancellationToken cancellationToken)
    {
        var refused = new List<Error>();

        // The name's uniqueness is checked only once it parses, so an unreadable name gives one
        // refusal, not two.
        if (!ConnectionName.TryParse(name, out var readName, out var nameError))
        {
            refused.Add(nameError);
        }
        else
        {
            var existing = (await connections.ListAsync(cancellationToken).ConfigureAwait(false)).Connections;
            // The connection being edited is left out, so saving it under its own name is not
            // refused. When setting up, editing is null and every saved connection counts.
            if (existing.Any(connection => connection.Id != editing && connection.Name.IsTheSameAs(readName)))
                refused.Add(ConnectionErrors.NameTaken());
        }

        if (!BootstrapServers.TryParse(servers, out var readServers, out var serversError))
            refused.Add(serversError);

        // Only whether a password was given is passed, and an empty one counts as none.
        if (!ConnectionSecurity.TryCreate(ConnectionTranslation.Protocol(protocol),
                ConnectionTranslation.Mechanism(mechanism), username,
                string.IsNullOrEmpty(password) is false,
                ConnectionTranslation.Choice(tls, keyPassword),
                ConnectionTranslation.OAuthChoice(oauth, clientSecret),
                ConnectionTranslation.AwsIamChoice(awsIam),
                ConnectionTranslation.KerberosChoice(kerberos),
                out var security, out var securityRefused))
        {
            refused.AddRange(securityRefused);
        }

        // Every group is read even after an earlier one is refused, so the form gets all of its
        // refusals at once.
        var readTunnel = ReadTunnel(
            protocol, tunnel, sshPassword, sshKeyPassphrase, refused);

        // A value that was refused is left at its default, so Refusals must be checked before any
        // field is used.
        return new ReadFields
        {
            Name = readName,
            Servers = readServers,
            Security = security,
            Tunnel = readTunnel,
            Refusals = [.. refused.Select(ConnectionTranslation.Refusal)],
        };
    }
}
