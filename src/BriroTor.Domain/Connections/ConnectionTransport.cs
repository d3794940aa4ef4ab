/*
 * Client identity formats, SASL mechanisms and SSH authentication modes; an unassigned
 * ClientIdentityKind is None, its first member.
 */
namespace BriroTor.Domain.Connections;

public enum ClientIdentityKind
{
    None,
    Pem,
    Pkcs12
}

public enum SaslMechanism
{
    Plain,
    ScramSha256,
    ScramSha512,
    OAuthBearer,
    AwsMskIam,
    Gssapi
}

public enum SshAuthentication
{
    Password,
    PrivateKey
}
