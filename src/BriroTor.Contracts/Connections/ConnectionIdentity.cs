namespace BriroTor.Contracts.Connections;

/// <summary>
/// None is zero, so an unset identity defaults to no client certificate.
/// </summary>
public enum ConnectionIdentity
{
    None = 0,
    Pem = 1,
    Pkcs12 = 2,
}
