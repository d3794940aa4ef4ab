using System.Text;
using Jalronor.Sdk.Domain;
using Jalronor.Sdk.Domain.Identifiers;

namespace BriroTor.Domain.Connections;

/// <summary>A saved cluster: how to reach it, and whether its folk still have the secrets.</summary>
public sealed class ClusterConnection : AggregateRoot<ConnectionId>
{
    /// <summary>
    /// These are the 32-bit FNV-1a offset basis and prime. Changing either moves every saved
    /// cluster to a new badge color.
    /// </summary>
    private const uint Basis = 2166136261u;
    private const uint Prime = 16777619u;

    /// <summary>The name given to the cluster, unique across the catalogue.</summary>
    public required ConnectionName Name { get; init; }

    /// <summary>The servers of bootstrap first asked of the cluster.</summary>
    public required BootstrapServers Servers { get; init; }

    /// <summary>How the connection is protected on the wire.</summary>
    public required ConnectionSecurity Security { get; init; }

    /// <summary>Whether the connection carries a credential of the SASL: the credential itself stays in the catalogue, and never comes over the web view.</summary>
    public required bool HasPassword { get; init; }

    /// <summary>The tunnel of SSH asked of the cluster, or absent when it is reached as it is.</summary>
    public SshTunnel? Tunnel { get; init; }

    /// <summary>The folder holding the cluster, or root.</summary>
    public FolderName? Folder { get; init; }

    /// <summary>Whether the cluster is starred of the section favorite.</summary>
    public bool Favorite { get; init; }

    /// <summary>The secrets asked of the shell to open the connection.</summary>
    public IReadOnlyList<ConnectionSecret> SecretsNeeded
    {
        // The list is rebuilt on every read from Security and Tunnel, so it always follows the
        // current settings. It is empty when nothing needs a secret. Its order is fixed: Password,
        // KeyPassword, ClientSecret, SshPassword, SshKeyPassphrase.
        get
        {
            List<ConnectionSecret> secrets = [];
            secrets.AddRange(Security.UsesPassword ? [ConnectionSecret.Password] : []);
            // Tls may be null, so the check yields a nullable bool. Comparing with true counts a
            // missing Tls as no key password.
            secrets.AddRange(Security.Tls?.Identity.HasPassword == true ? [ConnectionSecret.KeyPassword] : []);
            secrets.AddRange(Security.OAuth is { } ? [ConnectionSecret.ClientSecret] : []);
            // A null Tunnel asks for no SSH secret. A tunnel can add both SSH entries when it uses
            // a password and its key also has a passphrase.
            secrets.AddRange(Tunnel?.UsesPassword == true ? [ConnectionSecret.SshPassword] : []);
            secrets.AddRange(Tunnel?.KeyHasPassphrase == true ? [ConnectionSecret.SshKeyPassphrase] : []);

            return [.. secrets];
        }
    }

    /// <summary>The initials painted on the badge of the cluster.</summary>
    public string Initials => Name.Initials;

    /// <summary>The color of the badge of the cluster: a constant of its id, so the sidebar keeps the same color between sessions.</summary>
    public IdentityColor Color
    {
        get
        {
            // The hash reads only the id, so renaming, moving or starring a cluster keeps its
            // color.
            uint hash = Basis;

            // The canonical string and UTF-8 bytes make the same id give the same bytes, and so
            // the same hash, in every session.
            foreach (byte b in Encoding.UTF8.GetBytes(Identifier.ToCanonicalString(Id)))
            {
                // The multiplication is meant to wrap modulo 2^32, so unchecked keeps a checked
                // build from throwing here.
                hash = unchecked((hash ^ b) * Prime);
            }

            // The index assumes the enum's values run from 0 without gaps. Adding a member changes
            // the divisor and reshuffles most colors. For example, a hash of 4000000003 over 8
            // colors gives 4000000003 % 8 = 3. The unsigned modulus never goes negative.
            return (IdentityColor)(hash % (uint)Enum.GetValues<IdentityColor>().Length);
        }
    }

    /// <summary>Says this connection in the folder given.</summary>
    public ClusterConnection MovedTo(FolderName? folder) => Copy(folder, Favorite);

    /// <summary>Says this connection starred or not.</summary>
    public ClusterConnection MarkedFavorite(bool favorite) => Copy(Folder, favorite);

    /// <summary>Says this connection trusts the host whose fingerprint is given: a cluster is reached through a host it has not trusted yet, until the user has read the fingerprint and agreed.</summary>
    public ClusterConnection TrustingHostKey(string fingerprint)
    {
        // A null fingerprint throws ArgumentNullException. An empty or blank one throws
        // ArgumentException.
        ArgumentException.ThrowIfNullOrWhiteSpace(fingerprint);

        // Only a tunnel has a host key, so trusting one on a direct connection is refused rather
        // than ignored.
        if (Tunnel is not { } tunnel)
        {
            throw new InvalidOperationException("A connection without a tunnel trusts no key of a host.");
        }

        // The fingerprint is stored trimmed. The with expression keeps every other tunnel setting,
        // and Copy keeps the id, name, secrets and flags.
        return Copy(Folder, Favorite, tunnel with { HostKeyFingerprint = fingerprint.Trim() });
    }

    /// <summary>Returns this connection arrived from a catalogue, to be kept under the id, the name and the folder given.</summary>
    public ClusterConnection ArrivedAs(ConnectionId id, ConnectionName name, FolderName? folder) =>
        this.ArrivedAs(id, name, folder, []);

    /// <summary>Returns this connection arrived from a catalogue, to be kept under the id, the name and the folder given, carrying the secrets named among the {kept}.</summary>
    public ClusterConnection ArrivedAs(ConnectionId id, ConnectionName name, FolderName? folder, IReadOnlyCollection<ConnectionSecret> kept)
    {
        // The id is not checked here. A null folder files the connection at the root.
        ArgumentNullException.ThrowIfNull(name);
        ArgumentNullException.ThrowIfNull(kept);

        // SecretsNeeded builds a new list on each read, so it is read once and used for both
        // HasPassword and MissingSecrets.
        IReadOnlyList<ConnectionSecret> secretsNeeded = SecretsNeeded;

        return new ClusterConnection
        {
            Id = id,
            Name = name,
            Servers = Servers,
            Security = Security,
            HasPassword = secretsNeeded.Contains(ConnectionSecret.Password) && kept.Contains(ConnectionSecret.Password),
            Tunnel = Tunnel,
            Folder = folder,
            Favorite = Favorite,
            MissingSecrets = [.. secretsNeeded.Where(secret => !kept.Contains(secret))],
        };
    }

    /// <summary>The secrets a connection needs whose folk do not still hold, that the shell has to be told of.</summary>
    public IReadOnlyList<ConnectionSecret> MissingSecrets { get; init; } = [];

    private ClusterConnection Copy(FolderName? folder, bool favorite) => Copy(folder, favorite, Tunnel);

    /// <summary>
    /// Only the folder, favorite and tunnel change. A new property that is not required must be
    /// added to this initializer, or every copy silently drops it to its default.
    /// </summary>
    private ClusterConnection Copy(FolderName? folder, bool favorite, SshTunnel? tunnel)
    {
        return new ClusterConnection
        {
            Id = Id,
            Name = Name,
            Servers = Servers,
            Security = Security,
            HasPassword = HasPassword,
            Tunnel = tunnel,
            Folder = folder,
            Favorite = favorite,
            MissingSecrets = MissingSecrets,
        };
    }
}
