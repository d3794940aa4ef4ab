namespace BriroTor.Contracts.Clusters;

/// <summary>
/// An SSH host and the fingerprint of the key it presented, for the person to trust or refuse.
/// </summary>
public sealed record HostKeyView
{
    /// <summary>The host that presented the key.</summary>
    public required string Host { get; init; }

    /// <summary>The key's SHA256 fingerprint as OpenSSH prints it.</summary>
    public required string Fingerprint { get; init; }
}
