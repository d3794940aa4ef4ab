/*
 * Converts between the domain's connection model and the contract types in both directions, and
 * holds no state, so its methods can be called in any order. Reading goes from domain objects to
 * contract shapes and leaves every secret out. Writing goes from contract input to choice objects,
 * where each secret becomes only a flag saying whether a non-empty value was supplied. Most enum
 * translations are exhaustive switches that throw ArgumentOutOfRangeException on a value with no
 * mapped counterpart, so a member added to either side fails loudly until both switches name it.
 * Domain error codes become field-and-reason refusals in the same strict way.
 */
using Jalronor.Sdk.Domain;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// The translations shared by the commands and the queries — always
/// inside the boundary.
///
/// A contract says <c>"g2"</c> where the domain says
/// <see cref="IdentityColor.G2"/>, says <c>"SCRAM-SHA-256"</c> where
/// the domain says <see cref="SaslMechanism.ScramSha256"/>, says
/// <c>"client_certificate"</c> where the domain says
/// <c>CertificateAndKey</c>. The wire says what it says. The domain
/// means what it means, and they are not the same thing until a name
/// that is not part of the model is given to them, here or at the
/// frontend, and never in the domain.
/// </summary>
internal static class ConnectionTranslation
{
    /// <summary>A <see cref="ClusterConnection"/> as the ordinary
    /// facts: every name a caller reads, none of which holds the
    /// connection.</summary>
    public static SavedConnectionSummary Summarized(ClusterConnection connection)
        => new()
        {
            Id = connection.Id.Value,
            Name = connection.Name.Value,
            Servers = connection.Servers.Display,
            Protocol = connection.Security.Protocol switch
            {
                SecurityProtocol.Plaintext => ConnectionProtocol.Plaintext,
                SecurityProtocol.Ssl => ConnectionProtocol.Ssl,
                SecurityProtocol.SaslPlaintext => ConnectionProtocol.SaslPlaintext,
                SecurityProtocol.SaslSsl => ConnectionProtocol.SaslSsl,
                _ => throw new ArgumentOutOfRangeException(
                    nameof(connection), connection.Security.Protocol,
                    "The protocol is not one Garvotec knows."),
            },
            Mechanism = connection.Security.Mechanism switch
            {
                null => null,
                SaslMechanism.Plain => ConnectionMechanism.Plain,
                SaslMechanism.ScramSha256 => ConnectionMechanism.ScramSha256,
                SaslMechanism.ScramSha512 => ConnectionMechanism.ScramSha512,
                SaslMechanism.OAuthBearer => ConnectionMechanism.OAuthBearer,
                SaslMechanism.AwsMskIam => ConnectionMechanism.AwsMskIam,
                SaslMechanism.Gssapi => ConnectionMechanism.Gssapi,
                _ => throw new ArgumentOutOfRangeException(
                    nameof(connection), connection.Security.Mechanism,
                    "The mechanism is not one Garvotec knows."),
            },
            Username = connection.Security.Username,
            HasPassword = connection.HasPassword,
            Initials = connection.Initials,
            Color = Enum.IsDefined(connection.Color)
                ? (ConnectionColor)connection.Color
                : throw new ArgumentOutOfRangeException(
                    nameof(connection), connection.Color,
                    "The colour is not one of the nine."),
            Folder = connection.Folder?.Value,
            Favorite = connection.Favorite,
            MissingSecrets = Fields(connection.MissingSecrets),
        };

    /// <summary>The secrets that cannot be read, as the fields a
    /// person writes.</summary>
    public static IReadOnlyList<ConnectionField> Fields(
        IReadOnlyList<ConnectionSecret> secrets
    )
        => [.. secrets.Select(secret => secret switch
        {
            ConnectionSecret.Password => ConnectionField.Password,
            ConnectionSecret.KeyPassword => ConnectionField.KeyPassword,
            ConnectionSecret.ClientSecret => ConnectionField.ClientSecret,
            ConnectionSecret.SshPassword => ConnectionField.SshPassword,
            ConnectionSecret.SshKeyPassphrase => ConnectionField.SshKeyPassphrase,
            _ => throw new ArgumentOutOfRangeException(
                nameof(secrets), secret,
                "The secret is not one Garvotec knows."),
        })];

    /// <summary>
    /// This is the contract-to-domain inverse of the protocol switch in Summarized, and the two
    /// must name the same four pairs. A member added to ConnectionProtocol without an arm here
    /// throws instead of falling back to Plaintext. Example: ConnectionProtocol.SaslSsl yields
    /// SecurityProtocol.SaslSsl, while a value cast from an undefined integer reaches the discard
    /// arm and throws with that value attached.
    /// </summary>
    public static SecurityProtocol Protocol(ConnectionProtocol protocol)
        => protocol switch
        {
            ConnectionProtocol.Plaintext => SecurityProtocol.Plaintext,
            ConnectionProtocol.Ssl => SecurityProtocol.Ssl,
            ConnectionProtocol.SaslPlaintext => SecurityProtocol.SaslPlaintext,
            ConnectionProtocol.SaslSsl => SecurityProtocol.SaslSsl,
            _ => throw new ArgumentOutOfRangeException(
                nameof(protocol), protocol,
                "The protocol is not one Garvotec knows."),
        };

    /// <summary>
    /// Null passes straight through as null, so a connection with no SASL mechanism stays without
    /// one rather than defaulting to Plain. Every non-null value needs an arm. The six named here
    /// mirror the Summarized switch in reverse, and anything else throws.
    /// </summary>
    public static SaslMechanism? Mechanism(ConnectionMechanism? mechanism)
        => mechanism switch
        {
            null => null,
            ConnectionMechanism.Plain => SaslMechanism.Plain,
            ConnectionMechanism.ScramSha256 => SaslMechanism.ScramSha256,
            ConnectionMechanism.ScramSha512 => SaslMechanism.ScramSha512,
            ConnectionMechanism.OAuthBearer => SaslMechanism.OAuthBearer,
            ConnectionMechanism.AwsMskIam => SaslMechanism.AwsMskIam,
            ConnectionMechanism.Gssapi => SaslMechanism.Gssapi,
            _ => throw new ArgumentOutOfRangeException(
                nameof(mechanism), mechanism,
                "The mechanism is not one Garvotec knows."),
        };

    /// <summary>
    /// Builds the TLS choice from optional contract input. File paths are kept, but the key
    /// password is reduced to KeyPasswordGiven, so the password itself never enters the choice. A
    /// null tls makes every path null and the identity None. The tls! in the discard arm is reached
    /// only with a non-null tls, because a null tls yields a null Identity, which the first arm
    /// takes. Example: tls null and keyPassword "" give Identity None and KeyPasswordGiven false,
    /// since an empty string counts the same as no password.
    /// </summary>
    public static TlsChoice Choice(ConnectionTls? tls, string? keyPassword)
        => new()
        {
            CaFile = tls?.CaFile,
            Identity = tls?.Identity switch
            {
                null or ConnectionIdentity.None => ClientIdentityKind.None,
                ConnectionIdentity.Pem => ClientIdentityKind.Pem,
                ConnectionIdentity.Pkcs12 => ClientIdentityKind.Pkcs12,
                _ => throw new ArgumentOutOfRangeException(
                    nameof(tls), tls!.Identity,
                    "The identity is not one Garvotec knows."),
            },
            CertificateFile = tls?.ClientCertificate,
            KeyFile = tls?.ClientKey,
            KeystoreFile = tls?.Keystore,
            KeyPasswordGiven = !string.IsNullOrEmpty(keyPassword),
        };

    /// <summary>
    /// Works the same way as Choice, but for OAuth. A null oauth leaves endpoint, client id, scope
    /// and extensions null, and the values of a non-null one pass through unchanged. The client
    /// secret is reduced to ClientSecretGiven, which is true only for a non-empty string. The
    /// reverse OAuth method reads the endpoint back from the domain's Uri through OriginalString.
    /// </summary>
    public static OAuthChoice OAuthChoice(ConnectionOAuth? oauth, string? clientSecret)
        => new()
        {
            TokenEndpoint = oauth?.TokenEndpoint,
            ClientId = oauth?.ClientId,
            Scope = oauth?.Scope,
            Extensions = oauth?.Extensions,
            ClientSecretGiven = !string.IsNullOrEmpty(clientSecret),
        };

    /// <summary>The OAuth client as the ordinary facts it was chosen
    /// from — without the secret, which is written once and never read
    /// again.</summary>
    public static ConnectionOAuth? OAuth(OAuthClient? oauth)
        => oauth is null
            ? null
            : new ConnectionOAuth
            {
                TokenEndpoint = oauth.TokenEndpoint.OriginalString,
                ClientId = oauth.ClientId,
                Scope = oauth.Scope,
                Extensions = oauth.Extensions,
            };

    /// <summary>
    /// A null awsIam still yields a non-null choice, with both Region and Profile null. Neither
    /// value is validated here.
    /// </summary>
    public static AwsIamChoice AwsIamChoice(ConnectionAwsIam? awsIam)
        => new()
        {
            Region = awsIam?.Region,
            Profile = awsIam?.Profile,
        };

    /// <summary>
    /// This is the domain-to-contract reverse of AwsIamChoice. Unlike it, absent settings stay
    /// absent: the result is null rather than an empty object.
    /// </summary>
    public static ConnectionAwsIam? AwsIam(AwsIamSettings? awsIam)
        => awsIam is null
            ? null
            : new ConnectionAwsIam
            {
                Region = awsIam.Region,
                Profile = awsIam.Profile,
            };

    /// <summary>
    /// A null kerberos gives a non-null choice whose service name, principal and keytab are all
    /// null. Each value is copied as given, without checks.
    /// </summary>
    public static KerberosChoice KerberosChoice(ConnectionKerberos? kerberos)
        => new()
        {
            ServiceName = kerberos?.ServiceName,
            Principal = kerberos?.Principal,
            Keytab = kerberos?.Keytab,
        };

    /// <summary>
    /// Reverse of KerberosChoice for reading: null settings produce null, and otherwise the three
    /// values are copied field for field.
    /// </summary>
    public static ConnectionKerberos? Kerberos(KerberosSettings? kerberos)
        => kerberos is null
            ? null
            : new ConnectionKerberos
            {
                ServiceName = kerberos.ServiceName,
                Principal = kerberos.Principal,
                Keytab = kerberos.Keytab,
            };

    /// <summary>
    /// Unlike the other choice builders, this one needs a non-null tunnel. The password and
    /// passphrase become PasswordGiven and PassphraseGiven, each true only for a non-empty string,
    /// so the choice holds neither secret. Port is passed on as the contract gives it, with no
    /// parsing in this method, and Tunnel writes it back as invariant-culture text. Authentication
    /// must be Password or PrivateKey, and anything else throws. The reverse mapping in Tunnel
    /// instead turns every non-PrivateKey value into Password.
    /// </summary>
    public static SshTunnelChoice TunnelChoice(
        ConnectionSshTunnel tunnel, string? password, string? passphrase
    )
        => new()
        {
            Host = tunnel.Host,
            Port = tunnel.Port,
            Username = tunnel.Username,
            Authentication = tunnel.Authentication switch
            {
                ConnectionSshAuthentication.Password => SshAuthentication.Password,
                ConnectionSshAuthentication.PrivateKey => SshAuthentication.PrivateKey,
                _ => throw new ArgumentOutOfRangeException(
                    nameof(tunnel), tunnel.Authentication,
                    "The authentication is not one Garvotec knows."),
            },
            PasswordGiven = !string.IsNullOrEmpty(password),
            KeyFile = tunnel.KeyFile,
            PassphraseGiven = !string.IsNullOrEmpty(passphrase),
            HostKeyFingerprint = tunnel.HostKeyFingerprint,
        };

    /// <summary>The tunnel with the shape it was opened from — without
    /// the password and passphrase, which no query ever returns.</summary>
    public static ConnectionSshTunnel? Tunnel(SshTunnel? tunnel)
        => tunnel is null
            ? null
            : new ConnectionSshTunnel
            {
                Host = tunnel.Host,
                Port = tunnel.Port.ToString(System.Globalization.CultureInfo.InvariantCulture),
                Username = tunnel.Username,
                Authentication = tunnel.Authentication == SshAuthentication.PrivateKey
                    ? ConnectionSshAuthentication.PrivateKey
                    : ConnectionSshAuthentication.Password,
                KeyFile = tunnel.KeyFile,
                HostKeyFingerprint = tunnel.HostKeyFingerprint,
            };

    /// <summary>The TLS handling of a saved connection — without the
    /// key password, which can only be written.</summary>
    public static ConnectionTls? Tls(TlsSettings? tls)
        => tls is null
            ? null
            : tls.Identity switch
            {
                PemClientIdentity pem => new ConnectionTls
                {
                    CaFile = tls.CaFile,
                    Identity = ConnectionIdentity.Pem,
                    ClientCertificate = pem.CertificateFile,
                    ClientKey = pem.KeyFile,
                },
                Pkcs12ClientIdentity pkcs12 => new ConnectionTls
                {
                    CaFile = tls.CaFile,
                    Identity = ConnectionIdentity.Pkcs12,
                    Keystore = pkcs12.KeystoreFile,
                },
                _ => new ConnectionTls
                {
                    CaFile = tls.CaFile,
                    Identity = ConnectionIdentity.None,
                },
            };

    /// <summary>Which refusal a domain error is, in the vocabulary of
    /// connections.</summary>
    public static ConnectionRefusal Refusal(Error error) => error.Code switch
    {
        "garvotec.connections.name_required" =>
            On(ConnectionField.Name, ConnectionRefusalReason.NameRequired),
        "garvotec.connections.name_too_long" =>
            On(ConnectionField.Name, ConnectionRefusalReason.NameTooLong),
        "garvotec.connections.name_taken" =>
            On(ConnectionField.Name, ConnectionRefusalReason.NameTaken),
        "garvotec.connections.servers_required" =>
            On(ConnectionField.Servers, ConnectionRefusalReason.ServersRequired),
        "garvotec.connections.too_many_servers" =>
            On(ConnectionField.Servers, ConnectionRefusalReason.TooManyServers),
        "garvotec.connections.port_out_of_range" =>
            On(ConnectionField.Servers, ConnectionRefusalReason.PortOutOfRange),
        "garvotec.connections.host_invalid" =>
            On(ConnectionField.Servers, ConnectionRefusalReason.HostInvalid),
        "garvotec.connections.mechanism_required" =>
            On(ConnectionField.Mechanism, ConnectionRefusalReason.MechanismRequired),
        "garvotec.connections.username_required" =>
            On(ConnectionField.Username, ConnectionRefusalReason.UsernameRequired),
        "garvotec.connections.username_too_long" =>
            On(ConnectionField.Username, ConnectionRefusalReason.UsernameTooLong),
        "garvotec.connections.password_required" =>
            On(ConnectionField.Password, ConnectionRefusalReason.PasswordRequired),
        "garvotec.connections.password_not_accepted" =>
            On(ConnectionField.Password, ConnectionRefusalReason.PasswordNotAccepted),
        "garvotec.connections.ca_file_required" =>
            On(ConnectionField.CaFile, ConnectionRefusalReason.CaFileRequired),
        "garvotec.connections.client_certificate_required" =>
            On(ConnectionField.ClientCertificate, ConnectionRefusalReason.ClientCertificateRequired),
        "garvotec.connections.client_key_required" =>
            On(ConnectionField.ClientKey, ConnectionRefusalReason.ClientKeyRequired),
        "garvotec.connections.keystore_required" =>
            On(ConnectionField.Keystore, ConnectionRefusalReason.KeystoreRequired),
        "garvotec.connections.key_password_not_accepted" =>
            On(ConnectionField.KeyPassword, ConnectionRefusalReason.KeyPasswordNotAccepted),
        "garvotec.connections.token_endpoint_required" =>
            On(ConnectionField.TokenEndpoint, ConnectionRefusalReason.TokenEndpointRequired),
        "garvotec.connections.token_endpoint_invalid" =>
            On(ConnectionField.TokenEndpoint, ConnectionRefusalReason.TokenEndpointInvalid),
        "garvotec.connections.client_id_required" =>
            On(ConnectionField.ClientId, ConnectionRefusalReason.ClientIdRequired),
        "garvotec.connections.client_secret_required" =>
            On(ConnectionField.ClientSecret, ConnectionRefusalReason.ClientSecretRequired),
        "garvotec.connections.extensions_invalid" =>
            On(ConnectionField.Extensions, ConnectionRefusalReason.ExtensionsInvalid),
        "garvotec.connections.username_not_accepted" =>
            On(ConnectionField.Username, ConnectionRefusalReason.UsernameNotAccepted),
        "garvotec.connections.region_required" =>
            On(ConnectionField.Region, ConnectionRefusalReason.RegionRequired),
        "garvotec.connections.region_invalid" =>
            On(ConnectionField.Region, ConnectionRefusalReason.RegionInvalid),
        "garvotec.connections.mechanism_needs_sasl_ssl" =>
            On(ConnectionField.Mechanism, ConnectionRefusalReason.MechanismNeedsSaslSsl),
        "garvotec.connections.keytab_needs_principal" =>
            On(ConnectionField.Keytab, ConnectionRefusalReason.KeytabNeedsPrincipal),
        "garvotec.connections.ssh_host_required" =>
            On(ConnectionField.SshHost, ConnectionRefusalReason.SshHostRequired),
        "garvotec.connections.ssh_port_out_of_range" =>
            On(ConnectionField.SshPort, ConnectionRefusalReason.SshPortOutOfRange),
        "garvotec.connections.ssh_username_required" =>
            On(ConnectionField.SshUsername, ConnectionRefusalReason.SshUsernameRequired),
        "garvotec.connections.ssh_password_required" =>
            On(ConnectionField.SshPassword, ConnectionRefusalReason.SshPasswordRequired),
        "garvotec.connections.ssh_key_required" =>
            On(ConnectionField.SshKey, ConnectionRefusalReason.SshKeyRequired),
        "garvotec.connections.tunnel_needs_plaintext" =>
            On(ConnectionField.Protocol, ConnectionRefusalReason.TunnelNeedsPlaintext),
        _ => throw new ArgumentOutOfRangeException(
            nameof(error), error.Code,
            "The error is not a refusal of a connection."),
    };

    /// <summary>Which refusal a folder error is.</summary>
    public static OrganizeRefusalReason FolderRefusal(Error error) => error.Code switch
    {
        "garvotec.connections.folder_required" => OrganizeRefusalReason.FolderRequired,
        "garvotec.connections.folder_too_long" => OrganizeRefusalReason.FolderTooLong,
        "garvotec.connections.folder_has_slash" => OrganizeRefusalReason.FolderHasSlash,
        "garvotec.connections.folder_taken" => OrganizeRefusalReason.FolderTaken,
        _ => throw new ArgumentOutOfRangeException(
            nameof(error), error.Code,
            "The error is not a refusal of a folder."),
    };

    /// <summary>
    /// Pairs the field a refusal is shown against with its reason, so one error code in Refusal
    /// selects both. Example: the name_taken code gives Field Name and Reason NameTaken. Several
    /// codes share a field: the four Servers codes cover missing servers, too many servers, a bad
    /// port and an invalid host. The tunnel_needs_plaintext code points at Protocol rather than at
    /// a tunnel field.
    /// </summary>
    private static ConnectionRefusal On(
        ConnectionField field,
        ConnectionRefusalReason reason
    )
        => new()
        {
            Field = field,
            Reason = reason,
        };
}
