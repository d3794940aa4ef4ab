namespace BriroTor.Contracts.Connections;

/// <summary>The GSSAPI fields a connection holds: where to find the service ticket, and for whom.</summary>
public sealed record ConnectionKerberos
{
    public string? ServiceName { get; init; }

    public string? Principal { get; init; }

    /// <summary>
    /// Every field here appears in the text output of ConnectionForEdit.
    /// </summary>
    public string? Keytab { get; init; }
}
