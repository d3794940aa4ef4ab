namespace BriroTor.Contracts.Clusters;

/// <summary>
/// Numbered values are fixed because other parts of the application exchange them; renumbering or
/// reusing a value changes what an existing number means.
/// </summary>
public enum ClusterRefusalReason
{
    ConnectionMissing = 0,
    Unreachable = 1,
    TlsFailed = 2,
    TlsFileMissing = 3,
    CredentialsRefused = 4,
    TimedOut = 5,
    Denied = 6,
    Failed = 7,
    TokenEndpointUnreachable = 8,
    KeytabMissing = 9,
    KerberosUnavailable = 10,
    TunnelNeedsPlaintext = 11,
    SshUnreachable = 12,
    SshAuthenticationFailed = 13,
    SshForwardingDenied = 14,
    SshHostUnknown = 15,
    SshHostKeyChanged = 16,
    /// <summary>
    /// Newest value; append any new reason after it rather than reusing a number.
    /// </summary>
    SecretsMissing = 17,
}
