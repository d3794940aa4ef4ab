using Confluent.Kafka;
using Confluent.Kafka.Admin;
using BriroTor.Application.Clusters;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
///     Discovers what the linked librdkafka build can negotiate, once per process.
///     <para>
///         The probe builds an administration client configured for GSSAPI without ever connecting
///         it, and disposes it at once. Each dependant reads one <see cref="Lazy{T}"/>, so the probe
///         runs once however many callers ask together. The value is not persisted.
///     </para>
/// </summary>
internal sealed class KafkaFeatures : IKafkaFeatures
{
    /// <summary>
    /// Computed on first read and then held for the process; a failed probe is cached as false, not
    /// retried.
    /// </summary>
    private readonly Lazy<bool> _kerberos;

    /// <summary>
    ///     Probes the linked library itself.
    /// </summary>
    public KafkaFeatures()
        : this(static config => new AdminClientBuilder(config).SetLogHandler(static (_, _) => { }).Build())
    {
    }

    /// <summary>
    /// Lets the probe run against a supplied client factory instead of the linked library.
    /// </summary>
    internal KafkaFeatures(Func<AdminClientConfig, IAdminClient> make)
    {
        ArgumentNullException.ThrowIfNull(make);

        // ExecutionAndPublication runs the probe at most once even when several threads read
        // Kerberos together.
        _kerberos = new Lazy<bool>(
            () => Takes(make, SaslMechanism.Gssapi),
            LazyThreadSafetyMode.ExecutionAndPublication);
    }

    public bool Kerberos => _kerberos.Value;

    /// <summary>
    /// Depends only on the operating system, not on the probe.
    /// </summary>
    public bool KerberosByPrincipal => !OperatingSystem.IsWindows();

    /// <summary>
    ///     Builds, never connects, a client for the configuration, leaving the verdict to the linked
    ///     library's own check. The client is disposed at once.
    /// </summary>
    private static bool Takes(Func<AdminClientConfig, IAdminClient> make, SaslMechanism mechanism)
    {
        var config = new AdminClientConfig
        {
            ClientId = "Garvotec",
            SecurityProtocol = SecurityProtocol.SaslPlaintext,
            SaslMechanism = mechanism,

            // Zero turns off the periodic re-login, so the probe runs no ticket refresh of its own.
            SaslKerberosMinTimeBeforeRelogin = 0
        };

        // Only the listed exception types count as a refusal; any other exception escapes the
        // probe and, through the Lazy, is rethrown to every later reader.
        try
        {
            // The probe only asks whether construction refuses, so the client is discarded at once.
            make(config).Dispose();
            return true;
        }

        // Construction refused the configuration.
        catch (Exception exception) when (exception is InvalidOperationException or KafkaException or ArgumentException)
        {
            return false;
        }
    }
}
