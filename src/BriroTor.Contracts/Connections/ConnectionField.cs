namespace BriroTor.Contracts.Connections;

/// <summary>
/// Each value names the form field that a refusal or error points at; keep the numbers stable.
/// </summary>
public enum ConnectionField
{
    Name = 0,
    Servers = 1,
    Mechanism = 2,
    Username = 3,
    Password = 4,
    CaFile = 5,
    ClientCertificate = 6,
    ClientKey = 7,
    KeyPassword = 8,
    Keystore = 9,
    TokenEndpoint = 10,
    ClientId = 11,
    ClientSecret = 12,
    Scope = 13,
    Extensions = 14,
    Region = 15,
    Keytab = 16,
    Protocol = 17,
    SshHost = 18,
    SshPort = 19,
    SshUsername = 20,
    SshPassword = 21,
    SshKey = 22,
    SshKeyPassphrase = 23,
}
