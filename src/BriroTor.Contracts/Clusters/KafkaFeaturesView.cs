namespace BriroTor.Contracts.Clusters;

/// <summary>
/// What the Kafka client this build runs with can do, so forms offer only what will work.
/// </summary>
public sealed record KafkaFeaturesView
{
    /// <summary>Whether GSSAPI (Kerberos) sign-in is available at all.</summary>
    public required bool Kerberos { get; init; }

    /// <summary>
    /// Whether Kerberos can sign in by principal alone, from a ticket already held rather than a keytab.
    /// </summary>
    public required bool KerberosByPrincipal { get; init; }
}
