/*
 * Reads a kaf YAML config and turns each entry of its top-level clusters list into a connection.
 * ReadAsync loads the first YAML document and sends each cluster mapping through Draft. Draft
 * pulls the name, brokers, SASL and TLS settings, picks a protocol through ProtocolOf, and records
 * warnings for settings that are not carried over. Each draft's Build result is kept when it is
 * not null. Child and Scalar are the shared lookups, and Scalar treats blank values as absent.
 */
using BriroTor.Application.Connections;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;
using Microsoft.Extensions.Options;
using YamlDotNet.RepresentationModel;

namespace BriroTor.Infrastructure.Connections.Imports;

/// <summary>
/// A kaf CLI config file — the clusters kaf reads, turned into editable
/// drafts.
/// </summary>
public sealed class KafConfigImport : IConnectionImport
{
    /// <summary>
    /// A cluster entry is a few lines of settings — a file this size has
    /// already gone wrong.
    /// </summary>
    public const long MaximumLength = 1024 * 1024;

    private readonly KafConfigOptions _options;

    public KafConfigImport(IOptions<KafConfigOptions> options)
    {
        ArgumentNullException.ThrowIfNull(options);
        // The options value is read once here, so DefaultPath uses the path as configured at
        // construction.
        _options = options.Value;
    }

    /// <inheritdoc />
    public ConnectionsFileKind Kind => ConnectionsFileKind.Kaf;

    /// <inheritdoc />
    public string? DefaultPath => File.Exists(_options.TheConfigFile) ? _options.TheConfigFile : null;

    /// <inheritdoc />
    public async Task<IReadOnlyList<ExchangedConnection>?> ReadAsync(string path,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(path);
        var file = new FileInfo(path);
        // A missing or oversized file yields null, whereas a file that is read but unusable yields
        // an empty list.
        if (!file.Exists || file.Length > MaximumLength)
            return null;
        var text = await File.ReadAllTextAsync(path, cancellationToken).ConfigureAwait(false);
        var stream = new YamlStream();
        try
        {
            stream.Load(new StringReader(text));
        }
        catch (YamlDotNet.Core.YamlException)
        {
            // Malformed YAML is reported as a file without clusters rather than thrown.
            return [];
        }

        // Only the first document counts, and only when its root is a mapping; a clusters key that
        // is not a sequence also gives an empty list.
        var root = stream.Documents is [{ RootNode: YamlMappingNode mapping }, ..]
            ? mapping
            : null;
        if (root is null || Child(root, "clusters") is not YamlSequenceNode list)
        {
            return [];
        }

        var result = new List<ExchangedConnection>();
        // Non-mapping entries, entries Draft rejects, and drafts whose Build returns null are all
        // dropped without error.
        result.AddRange(list.Children
            .OfType<YamlMappingNode>()
            .Select(Draft)
            .OfType<ConnectionDraft>()
            .Select(draft => draft.Build())
            .OfType<ExchangedConnection>());

        return result;
    }

    private static ConnectionDraft? Draft(YamlMappingNode cluster)
    {
        var name = Scalar(cluster, "name");
        var brokers = Child(cluster, "brokers");
        // A brokers list is joined with commas, so [a:9092, b:9092] becomes "a:9092,b:9092"; a
        // single scalar is taken as written.
        string? servers = brokers switch
        {
            YamlSequenceNode sequence => string.Join(',',
                sequence.Children.OfType<YamlScalarNode>().Select(broker => broker.Value)),
            YamlScalarNode value => value.Value,
            _ => null,
        };
        // A cluster without a name or brokers cannot become a connection, so it yields no draft.
        if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(servers))
            return null;
        var sasl = Child(cluster, "SASL") as YamlMappingNode;
        var tls = Child(cluster, "TLS") as YamlMappingNode;
        var draft = new ConnectionDraft
        {
            Name = name,
            Servers = servers,
            Protocol = ProtocolOf(Scalar(cluster, "security-protocol"), sasl is not null, tls is not null),
        };
        if (sasl is not null)
        {
            // A SASL block with no mechanism is read as PLAIN.
            draft.Mechanism = Scalar(sasl, "mechanism") ?? "PLAIN";
            draft.Username = Scalar(sasl, "username");
            draft.Password = Scalar(sasl, "password");
            draft.ClientId = Scalar(sasl, "clientID");
            draft.ClientSecret = Scalar(sasl, "clientSecret");
            draft.TokenEndpoint = Scalar(sasl, "tokenURL");
            // Scopes are joined with spaces into one string.
            draft.Scope = Child(sasl, "scopes") is YamlSequenceNode scopes
                ? string.Join(' ', scopes.Children.OfType<YamlScalarNode>().Select(scope => scope.Value))
                : null;
            draft.AwsRegion = Scalar(sasl, "region");
        }

        if (tls is not null)
        {
            draft.CaFile = Scalar(tls, "cafile");
            var certificate = Scalar(tls, "clientfile");
            var key = Scalar(tls, "clientkeyfile");
            // A PEM identity is set only when both the certificate and key files are given; either
            // one alone is ignored.
            if (certificate is not null && key is not null)
            {
                draft.Identity = ClientIdentityKind.Pem;
                draft.CertificateFile = certificate;
                draft.KeyFile = key;
            }

            // Only the text "true", in any case, triggers the insecure-TLS warning.
            if (string.Equals(Scalar(tls, "insecure"), "true", StringComparison.OrdinalIgnoreCase))
                draft.Warn(ImportWarningKind.InsecureTls, null);
        }

        if (Scalar(cluster, "schema-registry-url") is not null)
            draft.Warn(ImportWarningKind.SchemaRegistryNotImported, null);
        return draft;
    }

    /// <summary>
    /// kaf's written protocol, else one from what's filled: SASL+TLS is
    /// SASL_SSL, SASL alone SASL_PLAINTEXT.
    /// </summary>
    private static SecurityProtocol ProtocolOf(string? written, bool sasl, bool tls) =>
        written?.ToUpperInvariant() switch
        {
            "PLAINTEXT" => SecurityProtocol.Plaintext,
            "SSL" => SecurityProtocol.Ssl,
            "SASL_PLAINTEXT" => SecurityProtocol.SaslPlaintext,
            "SASL_SSL" => SecurityProtocol.SaslSsl,
            _ when sasl && tls => SecurityProtocol.SaslSsl,
            _ when sasl => SecurityProtocol.SaslPlaintext,
            _ when tls => SecurityProtocol.Ssl,
            _ => SecurityProtocol.Plaintext,
        };

    private static YamlNode? Child(YamlMappingNode mapping, string key) =>
        mapping.Children.TryGetValue(new YamlScalarNode(key), out var value) ? value : null;

    /// <summary>
    /// Whitespace-only and non-scalar values count as missing; others come back trimmed, so "
    /// SCRAM-SHA-512 " reads as "SCRAM-SHA-512".
    /// </summary>
    private static string? Scalar(YamlMappingNode mapping, string key) =>
        Child(mapping, key) is YamlScalarNode { Value: { } value } && !string.IsNullOrWhiteSpace(value)
            ? value.Trim()
            : null;
}
