namespace BriroTor.Application.Clusters;

/// <summary>The broker-advertised version window for one API — the baseline of version negotiation. The
/// real preferred call picks within it; nothing on the first-contact path does.</summary>
/// <param name="Api">The Kafka API.</param>
/// <param name="Min">The lowest version the broker will take.</param>
/// <param name="Max">The highest version the broker will take.</param>
public sealed record ApiVersionRange
{
    /// <summary>
    /// Required and init-only, so a range always names its API and is fixed once built.
    /// </summary>
    public required KafkaApi Api { get; init; }

    public required short Min { get; init; }

    public required short Max { get; init; }
}
