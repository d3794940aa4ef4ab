namespace BriroTor.Contracts.Clusters;

/// <summary>
/// One broker of a cluster, with its measured size when the size could be read.
/// </summary>
public sealed record BrokerView
{
    /// <summary>The broker's node id.</summary>
    public required int Id { get; init; }

    public required string Host { get; init; }

    public required int Port { get; init; }

    /// <summary>The rack the broker sits in, or null when none is configured.</summary>
    public string? Rack { get; init; }

    /// <summary>The bytes its log directories hold, or null when they were not measured.</summary>
    public long? Size { get; init; }

    /// <summary>
    /// <see cref="Size"/> as text for the reader; null exactly when <see cref="Size"/> is.
    /// </summary>
    public string? SizeShown { get; init; }

    /// <summary>The total bytes of the broker's disks, when the broker reports it.</summary>
    public long? DiskTotal { get; init; }

    /// <summary>The free bytes of the broker's disks, when the broker reports it.</summary>
    public long? DiskFree { get; init; }
}
