namespace BriroTor.Domain.Connections;

/// <summary>
/// What a Kerberos-secured broker is reached with: the service it is registered under,
/// and optionally the principal and the keytab to log in as.
/// </summary>
public sealed record KerberosSettings
{
    /// <summary>The name a Kafka broker is registered under; the others are unusual.</summary>
    public const string DefaultServiceName = "kafka";

    /// <summary>The name the broker is registered under.</summary>
    public required string ServiceName { get; init; }
    /// <summary>The principal to obtain tickets as, or none to use the default.</summary>
    public string? Principal { get; init; }
    /// <summary>The keytab to log in from, or none to use the operating system's cache.</summary>
    public string? Keytab { get; init; }
}
