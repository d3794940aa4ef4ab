namespace BriroTor.Contracts.Connections;

/// <summary>
/// Garvotec is zero, so an unset kind reads as this application's own file format.
/// </summary>
public enum ConnectionsFileKind
{
    Garvotec = 0,
    ClientProperties = 1,
    Kaf = 2,
}
