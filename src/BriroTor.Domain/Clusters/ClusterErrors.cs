using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Clusters;

/// The mistakes that touching a cluster can end in, one code for each, and each code tied to one line.
///
/// Each error is a member that builds. A code that gets mistyped can no longer be made, which leaves
/// an error the Jalronor catalogue cannot translate, and which falls back to its own code. That is why
/// they are not handed out by writing them out anywhere.
public static class ClusterErrors
{
    /// A cluster is asked about by an id that no connection is saved under.
    public const string ConnectionMissingCode = "garvotec.clusters.connection_missing";

    /// The cluster cannot be reached.
    public const string UnreachableCode = "garvotec.clusters.unreachable";

    /// The handshake, and the certificate it carries, is not accepted.
    public const string TlsFailedCode = "garvotec.clusters.tls_failed";

    /// A CA, client certificate or client key that a connection names is not where it says it is.
    public const string TlsFileMissingCode = "garvotec.clusters.tls_file_missing";

    /// A keytab that a connection names is not where it says it is.
    public const string KeytabMissingCode = "garvotec.clusters.keytab_missing";

    /// The Kafka client on this machine cannot use the Kerberos protocol.
    public const string KerberosUnavailableCode = "garvotec.clusters.kerberos_unavailable";

    /// The connection needs secrets that have not been given yet.
    public const string SecretsMissingCode = "garvotec.clusters.secrets_missing";

    /// A tunnel carries only plaintext, so a connection that asks for TLS through one cannot be made.
    public const string TunnelNeedsPlaintextCode = "garvotec.clusters.tunnel_needs_plaintext";

    /// The jump server is not spoken to.
    public const string SshUnreachableCode = "garvotec.clusters.ssh_unreachable";

    /// The jump server does not take the person's key or password.
    public const string SshAuthenticationFailedCode = "garvotec.clusters.ssh_authentication_failed";

    /// The jump server does not allow the forwarding.
    public const string SshForwardingDeniedCode = "garvotec.clusters.ssh_forwarding_denied";

    /// The jump server's key is not one that has been trusted before.
    public const string SshHostUnknownCode = "garvotec.clusters.ssh_host_unknown";

    /// The jump server shows a key that is not the one it showed before.
    public const string SshHostKeyChangedCode = "garvotec.clusters.ssh_host_key_changed";

    /// The token endpoint does not accept the credentials it is given.
    public const string CredentialsRefusedCode = "garvotec.clusters.credentials_refused";

    /// The token endpoint cannot be reached to be asked for a token at all.
    public const string TokenEndpointUnreachableCode = "garvotec.clusters.token_endpoint_unreachable";

    /// Kafka lost patience with the person.
    public const string TimedOutCode = "garvotec.clusters.timed_out";

    /// Kafka would not let the person have what they asked for.
    public const string DeniedCode = "garvotec.clusters.denied";

    /// Kafka failed for a reason that is not one of those above.
    public const string FailedCode = "garvotec.clusters.failed";

    /// The connection is not one that is saved.
    public static Error ConnectionMissing() =>
        new() { Code = ConnectionMissingCode, Message = "No connection is saved under this id." };

    /// <summary>
    /// The detail is passed on as the message unchanged; an empty or null detail leaves the error
    /// with no words beyond its code.
    /// </summary>
    public static Error Unreachable(string detail) =>
        new() { Code = UnreachableCode, Message = detail };

    public static Error TlsFailed(string detail) => new() { Code = TlsFailedCode, Message = detail };

    /// <summary>
    /// The message is the bare path and not a sentence, so the line the person is shown can point
    /// to the exact file that was not found.
    /// </summary>
    public static Error TlsFileMissing(string path) => new() { Code = TlsFileMissingCode, Message = path };

    /// <summary>
    /// As with TlsFileMissing, the path itself is the message.
    /// </summary>
    public static Error KeytabMissing(string path) => new() { Code = KeytabMissingCode, Message = path };

    /// <summary>
    /// This one takes no detail, so every missing-secrets error reads the same and only the code
    /// tells it apart.
    /// </summary>
    public static Error SecretsMissing() =>
        new()
        {
            Code = SecretsMissingCode,
            Message = "The connection waits for secrets the person has not given yet.",
        };

    public static Error KerberosUnavailable() =>
        new()
        {
            Code = KerberosUnavailableCode,
            Message = "The client of Kafka of this machine offers no GSSAPI.",
        };

    /// <summary>
    /// The message states the rule a tunnel keeps rather than what went wrong, since a TLS
    /// connection through a tunnel is refused before any broker is tried.
    /// </summary>
    public static Error TunnelNeedsPlaintext() =>
        new()
        {
            Code = TunnelNeedsPlaintextCode,
            Message = "Through a tunnel, the brokers are spoken to without TLS.",
        };

    public static Error SshUnreachable(string detail) =>
        new() { Code = SshUnreachableCode, Message = detail };

    public static Error SshAuthenticationFailed(string detail) =>
        new() { Code = SshAuthenticationFailedCode, Message = detail };

    public static Error SshForwardingDenied(string detail) =>
        new() { Code = SshForwardingDeniedCode, Message = detail };

    // Naming the host, so the line the person is shown can name it too — the shared translation of
    // these two has a slot for the host and one for the fingerprint.
    public static Error SshHostUnknown(string host, string fingerprint) =>
        new()
        {
            Code = SshHostUnknownCode,
            Message = fingerprint,
            Subjects = [host, fingerprint],
        };

    /// <summary>
    /// The same shape as SshHostUnknown, with host first and fingerprint second in Subjects,
    /// because the two codes share one translation and its slots are filled in that order.
    /// </summary>
    public static Error SshHostKeyChanged(string host, string fingerprint) =>
        new()
        {
            Code = SshHostKeyChangedCode,
            Message = fingerprint,
            Subjects = [host, fingerprint],
        };

    /// <summary>
    /// Here the endpoint did answer, and said no; an endpoint that never answered is
    /// TokenEndpointUnreachable instead.
    /// </summary>
    public static Error CredentialsRefused(string detail) =>
        new() { Code = CredentialsRefusedCode, Message = detail };

    public static Error TokenEndpointUnreachable(string detail) =>
        new() { Code = TokenEndpointUnreachableCode, Message = detail };

    public static Error TimedOut(string detail) => new() { Code = TimedOutCode, Message = detail };

    public static Error Denied(string detail) => new() { Code = DeniedCode, Message = detail };

    /// <summary>
    /// The catch-all for anything Kafka reports that no code above covers, so a more particular
    /// code should be picked first when one fits.
    /// </summary>
    public static Error Failed(string detail) => new() { Code = FailedCode, Message = detail };
}
