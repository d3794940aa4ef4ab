/*
 * Security protocol choices; an unassigned value is Plaintext, the first member.
 */
namespace BriroTor.Domain.Connections;

public enum SecurityProtocol
{
    Plaintext,
    Ssl,
    SaslPlaintext,
    SaslSsl
}
