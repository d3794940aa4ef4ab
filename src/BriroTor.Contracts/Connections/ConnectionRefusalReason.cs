namespace BriroTor.Contracts.Connections;

/// <summary>
/// Values are explicitly numbered and exchanged between parts of the application; append new
/// reasons and never renumber.
/// </summary>
public enum ConnectionRefusalReason
{
    NameRequired = 0,
    NameTooLong = 1,
    NameTaken = 2,
    ServersRequired = 3,
    TooManyServers = 4,
    PortOutOfRange = 5,
    HostInvalid = 6,
    MechanismRequired = 7,
    UsernameRequired = 8,
    UsernameTooLong = 9,
    PasswordRequired = 10,
    PasswordNotAccepted = 11,
    /// <summary>
    /// Shares its name with OrganizeRefusalReason.ConnectionGone, but the two enums number it
    /// differently, so convert by name, not by number.
    /// </summary>
    ConnectionGone = 12,
    CaFileRequired = 13,
    ClientCertificateRequired = 14,
    ClientKeyRequired = 15,
    KeystoreRequired = 16,
    KeyPasswordNotAccepted = 17,
    TokenEndpointRequired = 18,
    TokenEndpointInvalid = 19,
    ClientIdRequired = 20,
    ClientSecretRequired = 21,
    ExtensionsInvalid = 22,
    /// <summary>
    /// Placed after the required and invalid reasons because appending kept earlier numbers intact.
    /// </summary>
    UsernameNotAccepted = 23,
    RegionRequired = 24,
    RegionInvalid = 25,
    MechanismNeedsSaslSsl = 26,
    KeytabNeedsPrincipal = 27,
    SshHostRequired = 28,
    SshPortOutOfRange = 29,
    SshUsernameRequired = 30,
    SshPasswordRequired = 31,
    SshKeyRequired = 32,
    TunnelNeedsPlaintext = 33,
}
