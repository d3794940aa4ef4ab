namespace BriroTor.Contracts.Connections;

/// <summary>
/// Plaintext is zero and therefore the default protocol for a new value.
/// </summary>
public enum ConnectionProtocol
{
    Plaintext = 0,
    Ssl = 1,
    SaslPlaintext = 2,
    SaslSsl = 3,
}
