using System.Runtime.InteropServices;
using Confluent.Kafka;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// Shapes a cluster access into librdkafka's configuration. This is where the protocol choice
/// lives: OAuth goes to SaslOauthbearerMethod=Oidc, and a plain mechanism goes out as itself.
/// </summary>
internal static class KafkaClientConfiguration
{
    public const string ClientId = "Garvotec";

    public static OSPlatform CurrentPlatform
    {
        get
        {
            if (OperatingSystem.IsWindows()) return OSPlatform.Windows;
            if (OperatingSystem.IsMacOS()) return OSPlatform.OSX;
            return OSPlatform.Linux;
        }
    }

    private const int TopicPropagationMs = 3000;

    public static AdminClientConfig Of(ClusterAccess access) => Of(access, CurrentPlatform);

    public static AdminClientConfig Of(ClusterAccess access, OSPlatform platform)
    {
        ArgumentNullException.ThrowIfNull(access);
        // Kerberos and CA handling below differ on Windows; passing the platform lets either path
        // be built on any machine.
        var windows = platform == OSPlatform.Windows;
        var security = access.Security;

        var config = new AdminClientConfig
        {
            BootstrapServers = access.Servers.Normalized,
            ClientId = ClientId,
            SecurityProtocol = security.Protocol switch
            {
                Domain.Connections.SecurityProtocol.SaslSsl => Confluent.Kafka.SecurityProtocol.SaslSsl,
                Domain.Connections.SecurityProtocol.SaslPlaintext => Confluent.Kafka.SecurityProtocol.SaslPlaintext,
                Domain.Connections.SecurityProtocol.Ssl => Confluent.Kafka.SecurityProtocol.Ssl,
                Domain.Connections.SecurityProtocol.Plaintext => Confluent.Kafka.SecurityProtocol.Plaintext,
                _ => throw new ArgumentOutOfRangeException(
                    nameof(access), security.Protocol, "The protocol is not one Garvotec knows.")
            }
        };

        // The branches are exclusive and checked in this order: OAuth wins over IAM, IAM over
        // Kerberos, and Kerberos over a plain mechanism.
        if (security.OAuth is { } oauth)
        {
            config.SaslMechanism = Confluent.Kafka.SaslMechanism.OAuthBearer;
            // With the OIDC method librdkafka fetches tokens from the endpoint itself using the
            // client credentials.
            config.SaslOauthbearerMethod = SaslOauthbearerMethod.Oidc;
            config.SaslOauthbearerTokenEndpointUrl = oauth.TokenEndpoint.OriginalString;
            config.SaslOauthbearerClientId = oauth.ClientId;
            // A missing secret goes out as empty text rather than null, so the property is always
            // set.
            config.SaslOauthbearerClientSecret = access.ClientSecret ?? string.Empty;
            config.SaslOauthbearerScope = oauth.Scope;
            config.SaslOauthbearerExtensions = oauth.Extensions;
        }
        else if (security.AwsIam is not null)
        {
            // IAM authentication travels inside the OAUTHBEARER negotiation.
            config.SaslMechanism = Confluent.Kafka.SaslMechanism.OAuthBearer;
        }
        else if (security.Kerberos is { } kerberos)
        {
            config.SaslMechanism = Confluent.Kafka.SaslMechanism.Gssapi;
            config.SaslKerberosServiceName = kerberos.ServiceName;
            if (!windows)
            {
                // Windows logs in as the process through SSPI; elsewhere the principal and
                // keytab are handed to librdkafka.
                config.SaslKerberosPrincipal = kerberos.Principal;
                // A keytab lets librdkafka log in again on its own when the ticket expires.
                if (kerberos.Keytab is { } keytab)
                {
                    config.SaslKerberosKeytab = keytab;
                }
                else
                {
                    // Without a keytab there is nothing to log in again with.
                    config.SaslKerberosMinTimeBeforeRelogin = 0;
                }
            }
        }
        else if (security.UsesSasl)
        {
            // Any mechanism outside these three throws, as an unknown protocol does above, rather
            // than connecting with a wrong setting.
            config.SaslMechanism = security.Mechanism switch
            {
                Domain.Connections.SaslMechanism.Plain =>
                    Confluent.Kafka.SaslMechanism.Plain,
                Domain.Connections.SaslMechanism.ScramSha256 =>
                    Confluent.Kafka.SaslMechanism.ScramSha256,
                Domain.Connections.SaslMechanism.ScramSha512 =>
                    Confluent.Kafka.SaslMechanism.ScramSha512,
                _ => throw new ArgumentOutOfRangeException(
                    nameof(access), security.Mechanism, "The mechanism is not one Garvotec knows.")
            };
            config.SaslUsername = security.Username;
            // A missing password is sent as empty text, so the server rejects the login instead of
            // the client failing to start.
            config.SaslPassword = access.Password ?? string.Empty;
        }

        if (security.Tls is { } tls)
        {
            // A chosen CA file wins on every platform; only when none is given is the system store
            // used.
            if (tls.CaFile is { } ca)
            {
                config.SslCaLocation = ca;
            }
            else if (!windows)
            {
                // Outside Windows, let librdkafka probe for the system's CA roots.
                config.SslCaLocation = "probe";
            }

            switch (tls.Identity)
            {
                // A client identity is PEM or PKCS#12; any other identity, or none, leaves the
                // client certificate unset.
                case PemClientIdentity pem:
                    config.SslCertificateLocation = pem.CertificateFile;
                    config.SslKeyLocation = pem.KeyFile;
                    // The key password is passed only when the identity says it has one, so a
                    // stale stored password is not sent.
                    config.SslKeyPassword = pem.HasPassword ? access.KeyPassword : null;
                    break;
                case Pkcs12ClientIdentity pkcs12:
                    config.SslKeystoreLocation = pkcs12.KeystoreFile;
                    config.SslKeystorePassword = pkcs12.HasPassword ? access.KeyPassword : null;
                    break;
            }
        }

        return config;
    }

    /// <summary>
    /// The configuration for a reader. Each reader takes a group of its own, commits and stores
    /// no offsets, reports the end of each partition, and starts from the earliest offset when
    /// the group has none.
    /// </summary>
    public static ConsumerConfig ReaderOf(ClusterAccess access) =>
        new(Of(access))
        {
            GroupId = $"garvotec-reader-{Guid.NewGuid():N}",
            EnableAutoCommit = false,
            EnableAutoOffsetStore = false,
            // End of partition is how a caught-up reader knows to stop waiting.
            EnablePartitionEof = true,
            AutoOffsetReset = AutoOffsetReset.Earliest
        };

    /// <summary>
    /// The configuration for a producer: acknowledged by all in-sync replicas, idempotent, with
    /// the given send timeout and no automatic topic creation.
    /// </summary>
    public static ProducerConfig ProducerOf(ClusterAccess access, TimeSpan messageTimeout)
    {
        // Starts from the shared settings so the producer connects and authenticates exactly as
        // the admin client does.
        return new ProducerConfig(Of(access))
        {
            Acks = Acks.All,
            EnableIdempotence = true,
            MessageTimeoutMs = (int)messageTimeout.TotalMilliseconds,
            AllowAutoCreateTopics = false,
            TopicMetadataPropagationMaxMs = TopicPropagationMs
        };
    }
}
