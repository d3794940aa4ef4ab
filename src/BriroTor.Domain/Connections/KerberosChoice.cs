namespace BriroTor.Domain.Connections;

/// <summary>
/// What the operator typed for a connection's GSSAPI, before it is read: the name
/// the broker goes by, who the connection is, and the key that proves it.
/// </summary>
public sealed record KerberosChoice
{
    /// <summary>The broker's service name. Blank asks for the default one.</summary>
    public string? ServiceName { init; get; }

    /// <summary>Who Garvotec is to the broker. Needed whenever a keytab is given.</summary>
    public string? Principal { init; get; }

    /// <summary>The key file that proves the principal.</summary>
    public string? Keytab { init; get; }
}
