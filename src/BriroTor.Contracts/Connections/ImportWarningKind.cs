namespace BriroTor.Contracts.Connections;

/// <summary>
/// Values are explicitly numbered; add new warnings at the end.
/// </summary>
public enum ImportWarningKind
{
    UnreadableStore = 0,
    HostnameVerificationOff = 1,
    InsecureTls = 2,
    SchemaRegistryNotImported = 3,
    UnknownMechanism = 4,
    IncompleteAuthentication = 5,
    RegionRequired = 6,
}
