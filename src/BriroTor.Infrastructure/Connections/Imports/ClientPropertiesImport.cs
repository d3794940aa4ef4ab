using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalronor.Sdk.Domain.Identifiers;
using BriroTor.Application.Connections;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Connections.Imports;

/// <summary>
/// The <c>.properties</c> in the shape <c>kafka-console-consumer.sh</c>-a tools read.
/// </summary>
/// <remarks>
/// The shape, not the extension: a <c>.properties</c> a <c>server.properties</c> broker reads is not
/// one this reads, because without <c>bootstrap.servers</c> there is no connection.
///
/// Knowing the tools is knowing their arguments, so a <c>command.config</c> imports as a cluster and
/// does not immediately fail to connect: <c>security.protocol</c>, the one setting that is never a
/// secret a second time and that a tool prints with the same name, becomes the protocol.
/// </remarks>
public sealed class ClientPropertiesImport : IConnectionImport
{
    public const long MaximumLength = 1024 * 1024;

    public ConnectionsFileKind Kind => ConnectionsFileKind.ClientProperties;
    public string? DefaultPath => null;

    public async Task<IReadOnlyList<ExchangedConnection>> ReadAsync(string path, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(path);
        var file = new FileInfo(path);
        // A missing file or one over 1 MiB imports nothing rather than failing.
        if (!file.Exists || file.Length > MaximumLength) return [];

        var text = await File.ReadAllTextAsync(path, Encoding.UTF8, cancellationToken).ConfigureAwait(false);
        var properties = JavaProperties.Parse(text);
        // No bootstrap.servers, no connection: a broker's server.properties lands on this branch.
        if (!properties.TryGetValue("bootstrap.servers", out var servers) || string.IsNullOrWhiteSpace(servers))
            return [];

        var draft = new ConnectionDraft
        {
            Name = Path.GetFileNameWithoutExtension(path) is { Length: > 0 } stem ? stem : file.Name,
            Servers = servers,
            Protocol = ProtocolOf(Value(properties, "security.protocol")),
        };
        ReadSasl(properties, draft);
        ReadTls(properties, draft);

        var connection = draft.Build();
        // Build returns null when name, servers or security cannot be stored; that case also
        // imports nothing.
        return connection is null ? [] : [connection];
    }

    /// <summary>security.protocol as a tool prints it; an unknown one is plaintext.</summary>
    private static SecurityProtocol ProtocolOf(string? written) => written?.ToUpperInvariant() switch
    {
        "SSL" => SecurityProtocol.Ssl,
        "SASL_PLAINTEXT" => SecurityProtocol.SaslPlaintext,
        "SASL_SSL" => SecurityProtocol.SaslSsl,
        _ => SecurityProtocol.Plaintext,
    };

    /// <summary>
    /// The SASL half, and the one place <c>sasl.mechanism</c> is translated: a tool carries it as
    /// text, the dialog keeps the catalog's spelling.
    /// </summary>
    private static void ReadSasl(IReadOnlyDictionary<string, string> properties, ConnectionDraft draft)
    {
        var jaas = JaasConfig.Parse(Value(properties, "sasl.jaas.config"));
        var options = jaas?.Options ?? new Dictionary<string, string>();

        // The IAM login modules win over sasl.mechanism, because MSK IAM files often write
        // OAUTHBEARER or AWS_MSK_IAM inconsistently; otherwise the written mechanism is preferred
        // and the module name is a fallback.
        draft.Mechanism = jaas?.ModuleName switch
        {
            "IAMLoginModule" or "IAMOAuthBearerLoginModule" => "AWS_MSK_IAM",
            _ => Value(properties, "sasl.mechanism") ?? jaas?.ModuleName switch
            {
                "PlainLoginModule" => "PLAIN",
                "ScramLoginModule" => "SCRAM-SHA-256",
                "OAuthBearerLoginModule" => "OAUTHBEARER",
                _ => "GSSAPI",
            },
        };

        draft.Username = Option(options, "username");
        draft.Password = Option(options, "password");

        draft.TokenEndpoint = Value(properties, "sasl.oauthbearer.token.endpoint.url");
        draft.ClientId = Option(options, "clientId");
        draft.ClientSecret = Option(options, "clientSecret");
        draft.Scope = Option(options, "scope");

        draft.AwsProfile = Option(options, "awsProfileName");

        draft.KerberosService = Value(properties, "sasl.kerberos.service.name");
        draft.KerberosPrincipal = Option(options, "principal");
        draft.Keytab = Option(options, "keyTab");

        // Each extension_name=value option becomes name=value, and all are joined with commas,
        // e.g. extension_a=1 and extension_b=2 give "a=1,b=2".
        var extensions = options
            .Where(option => option.Key.StartsWith("extension_", StringComparison.Ordinal))
            .Select(option => option.Key["extension_".Length..] + "=" + option.Value)
            .ToList();
        draft.Extensions = extensions.Count > 0 ? string.Join(',', extensions) : null;
    }

    /// <summary>
    /// The TLS half of <see cref="ReadSasl"/>. <c>ssl.truststore.type=JKS</c> is the catalog's own
    /// line, which the dialog writes -- and a JKS truststore is binary, so it cannot become the CA
    /// file this app pins; that arrives unpinned, warned, not refused.
    /// </summary>
    private static void ReadTls(IReadOnlyDictionary<string, string> properties, ConnectionDraft draft)
    {
        // TLS settings are read only when the protocol is SSL or SASL_SSL; under a plaintext
        // protocol they are dropped without a warning.
        if (!ConnectionSecurity.IsTls(draft.Protocol)) return;

        if (Value(properties, "ssl.truststore.location") is { } truststore)
        {
            // Only a truststore declared as PEM becomes the CA file; an absent or JKS type is
            // warned and the connection keeps no CA file.
            if (IsType(properties, "ssl.truststore.type", Pem)) draft.CaFile = truststore;
            else draft.Warn(ImportWarningKind.UnreadableStore, truststore);
        }

        if (Value(properties, "ssl.keystore.location") is { } keystore)
        {
            if (IsType(properties, "ssl.keystore.type", Pem))
            {
                // Certificate and key in one PEM file: the single-file case.
                draft.Identity = ClientIdentityKind.Pem;
                draft.CertificateFile = keystore;
                // The same path fills both certificate and key, since a PEM keystore holds both.
                draft.KeyFile = keystore;
                draft.KeyPassword = Value(properties, "ssl.key.password");
            }
            else if (IsType(properties, "ssl.keystore.type", Pkcs12))
            {
                draft.Identity = ClientIdentityKind.Pkcs12;
                draft.KeystoreFile = keystore;
                // For PKCS12 the keystore password is the one kept, not ssl.key.password.
                draft.KeyPassword = Value(properties, "ssl.keystore.password");
            }
            else draft.Warn(ImportWarningKind.UnreadableStore, keystore);
        }

        // The warning fires only when the key is present and blank, which is how the tools switch
        // off host name checking; an absent key leaves the check on.
        if (properties.TryGetValue("ssl.endpoint.identification.algorithm", out var algorithm) && string.IsNullOrWhiteSpace(algorithm))
            draft.Warn(ImportWarningKind.HostnameVerificationOff);
    }

    /// <summary>The lines the catalog writes for the dialog's own choice.</summary>
    private static bool IsType(IReadOnlyDictionary<string, string> properties, string key, string type) =>
        string.Equals(Value(properties, key), type, StringComparison.OrdinalIgnoreCase);

    private const string Pem = "PEM";
    private const string Pkcs12 = "PKCS12";

    private static string? Value(IReadOnlyDictionary<string, string> properties, string key) =>
        properties.TryGetValue(key, out var value) && !string.IsNullOrWhiteSpace(value) ? value.Trim() : null;

    /// <summary>A JAAS option the dialog understands; whitespace around '=' was the file's, not its.</summary>
    private static string? Option(IReadOnlyDictionary<string, string> options, string name) =>
        options.TryGetValue(name, out var value) && value.Length > 0 ? value : null;
}

/// <summary>
/// What one file says about a cluster, taken apart on <em>paper</em>: every choice an import can make,
/// not a single one, so that a mechanism a tool names this app stores none of still leaves the rest of
/// the cluster worth creating with a warning.
/// </summary>
/// <remarks>
/// Only here do the strings the dialog shows -- the catalog's, <c>PLAIN</c>, <c>OAUTHBEARER</c>,
/// <c>AWS_MSK_IAM</c> -- become the storage enums. Everything downstream is handed the encoded form:
/// there is one invariant, and it is the one <c>ConnectionSecurity.TryCreate</c> states.
/// </remarks>
internal sealed partial class ConnectionDraft
{
    public const string FirstRegion = "us-east-1";

    public required string Name { get; init; }
    public required string Servers { get; init; }
    public SecurityProtocol Protocol { get; set; }

    public string? Mechanism { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }

    public string? CaFile { get; set; }
    public ClientIdentityKind Identity { get; set; }
    public string? CertificateFile { get; set; }
    public string? KeyFile { get; set; }
    public string? KeystoreFile { get; set; }
    public string? KeyPassword { get; set; }

    public string? TokenEndpoint { get; set; }
    public string? ClientId { get; set; }
    public string? ClientSecret { get; set; }
    public string? Scope { get; set; }
    public string? Extensions { get; set; }

    public string? AwsRegion { get; set; }
    public string? AwsProfile { get; set; }

    public string? KerberosService { get; set; }
    public string? KerberosPrincipal { get; set; }
    public string? Keytab { get; set; }

    public void Warn(ImportWarningKind kind, string? subject = null) =>
        _warnings.Add(new ImportWarning { Kind = kind, Subject = subject });

    /// <summary>Null when the parts do not hang together; the warnings are the reason, on the same call.</summary>
    public ExchangedConnection? Build()
    {
        var trimmed = Name.Trim();
        // The name is cut to 100 characters before parsing and trailing whitespace left by the cut
        // is dropped; a name that still fails to parse yields no connection.
        if (!ConnectionName.TryParse(trimmed.Length > ConnectionName.MaximumLength ? trimmed[..ConnectionName.MaximumLength].TrimEnd() : trimmed, out var name, out _)) return null;
        if (!BootstrapServers.TryParse(Servers, out var bootstrapServers, out _)) return null;

        var protocol = Protocol;
        SaslMechanism? mechanism = null;
        var written = Mechanism?.Trim().ToUpperInvariant();
        if (ConnectionSecurity.IsSasl(protocol))
        {
            // Only consulted under a SASL protocol: a mechanism written beside PLAINTEXT or SSL is
            // ignored without a warning.
            mechanism = MechanismOf(written);
            // An unknown mechanism is told, and the connection is created without any.
            if (mechanism is null)
            {
                Warn(ImportWarningKind.UnknownMechanism, Mechanism?.Trim());
                // SASL_SSL falls back to SSL and SASL_PLAINTEXT to PLAINTEXT, so TLS settings
                // already read in ReadTls stay in force.
                protocol = WithoutSasl(protocol);
            }
        }

        // The warning names the region the cluster was actually saved with.
        if (mechanism == SaslMechanism.AwsMskIam && string.IsNullOrWhiteSpace(AwsRegion))
        {
            // Taken from the first bootstrap host that looks like an MSK host, e.g.
            // b-1.demo.kafka.eu-west-1.amazonaws.com:9098 gives eu-west-1; otherwise the fixed
            // first region.
            AwsRegion = RegionOf(bootstrapServers) ?? FirstRegion;
            Warn(ImportWarningKind.RegionRequired, AwsRegion);
        }

        if (!TrySecurity(protocol, mechanism, out var security))
        {
            // A combination this program cannot store: the connection is stored without SASL,
            // and that is said.
            Warn(ImportWarningKind.UnknownMechanism, written);
            // The second attempt drops SASL entirely; if even that combination is refused, the
            // whole import yields nothing, with the warnings gathered so far discarded.
            if (!TrySecurity(WithoutSasl(protocol), null, out security)) return null;
        }

        // Secrets go into their own map, apart from the stored cluster, which itself always
        // records no password.
        var secrets = new Dictionary<ConnectionSecret, string>();
        if (security.UsesPassword && !string.IsNullOrEmpty(Password)) secrets[ConnectionSecret.Password] = Password;
        // HasPassword is only true when KeyPasswordGiven was set, which needs a non-empty
        // KeyPassword, so the null-forgiving read cannot see null here.
        if (security.Tls?.Identity.HasPassword is true) secrets[ConnectionSecret.KeyPassword] = KeyPassword!;
        if (security.OAuth is not null && !string.IsNullOrEmpty(ClientSecret))
            secrets[ConnectionSecret.ClientSecret] = ClientSecret;

        var cluster = new ClusterConnection
        {
            Id = Identifier.New<ConnectionId>(),
            Name = name,
            Servers = bootstrapServers,
            Security = security,
            HasPassword = false,
        };
        return new ExchangedConnection
        {
            Connection = cluster.ArrivedAs(cluster.Id, name, folder: null, secrets.Keys),
            MissingFiles = MissingFiles.Of(cluster),
            Secrets = secrets,
            Warnings = [.. _warnings],
        };
    }

    /// <summary>The catalog's spelling, and nothing else: <c>PLAIN256</c> and a typo yield no mechanism.</summary>
    private static SaslMechanism? MechanismOf(string? written) => written switch
    {
        "PLAIN" => SaslMechanism.Plain,
        "SCRAM-SHA-256" => SaslMechanism.ScramSha256,
        "SCRAM-SHA-512" => SaslMechanism.ScramSha512,
        "OAUTHBEARER" => SaslMechanism.OAuthBearer,
        "AWS_MSK_IAM" => SaslMechanism.AwsMskIam,
        "GSSAPI" => SaslMechanism.Gssapi,
        _ => null,
    };
    private static SecurityProtocol WithoutSasl(SecurityProtocol protocol) => protocol switch
    {
        SecurityProtocol.SaslPlaintext => SecurityProtocol.Plaintext,
        SecurityProtocol.SaslSsl => SecurityProtocol.Ssl,
        _ => protocol,
    };

    /// <summary>An MSK host's region, for an AWS_MSK_IAM connection whose file named none.</summary>
    private static string? RegionOf(BootstrapServers servers) => servers.Servers
        .Select(server => MskHostPattern().Match(server))
        .FirstOrDefault(match => match.Success)?.Groups["region"].Value;

    /// <summary>
    /// The region must be two letters, one or more dash-separated words and a trailing number,
    /// anchored at the end of the host with an optional port.
    /// </summary>
    [GeneratedRegex(@"\.kafka(-serverless)?\.(?<region>[a-z]{2}(-[a-z]+)+-[0-9]+)\.amazonaws\.com(:[0-9]+)?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex MskHostPattern();

    private bool TrySecurity(SecurityProtocol protocol, SaslMechanism? mechanism, [NotNullWhen(true)] out ConnectionSecurity? security)
    {
        // Only PLAIN and the SCRAM variants carry a username and password; every other mechanism
        // is handed a null username.
        var usesPassword = ConnectionSecurity.IsSasl(protocol)
            && mechanism is SaslMechanism.Plain or SaslMechanism.ScramSha256 or SaslMechanism.ScramSha512;
        return ConnectionSecurity.TryCreate(
            protocol,
            mechanism,
            username: usesPassword ? Username : null,
            passwordGiven: usesPassword,
            tls: ConnectionSecurity.IsTls(protocol)
                ? new TlsChoice
                {
                    CaFile = string.IsNullOrWhiteSpace(CaFile) ? null : CaFile,
                    Identity = Identity,
                    CertificateFile = CertificateFile,
                    KeyFile = KeyFile,
                    KeystoreFile = KeystoreFile,
                    KeyPasswordGiven = Identity != ClientIdentityKind.None && !string.IsNullOrEmpty(KeyPassword),
                }
                : null,
            oauth: new OAuthChoice
            {
                TokenEndpoint = TokenEndpoint,
                ClientId = ClientId,
                Scope = Scope,
                Extensions = Extensions,
                ClientSecretGiven = true,
            },
            awsIam: new AwsIamChoice { Region = AwsRegion, Profile = AwsProfile },
            kerberos: new KerberosChoice { ServiceName = KerberosService, Principal = KerberosPrincipal, Keytab = Keytab },
            out security, out _);
    }

    private readonly List<ImportWarning> _warnings = [];
}
