namespace BriroTor.Contracts.Connections;

/// <summary>
/// Plain is zero, so a default value selects Plain rather than meaning no mechanism.
/// </summary>
public enum ConnectionMechanism
{
    Plain = 0,
    ScramSha256 = 1,
    ScramSha512 = 2,
    OAuthBearer = 3,
    AwsMskIam = 4,
    Gssapi = 5,
}
