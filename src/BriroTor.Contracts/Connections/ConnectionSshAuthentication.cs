namespace BriroTor.Contracts.Connections;

/// <summary>
/// Password is zero, so it is the default SSH authentication.
/// </summary>
public enum ConnectionSshAuthentication
{
    Password = 0,
    PrivateKey = 1,
}
