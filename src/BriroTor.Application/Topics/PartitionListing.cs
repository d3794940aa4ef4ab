using Jalronor.Sdk.Domain;

using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>
/// The used answer to <see cref="DescribePartitionsHandler"/> — a refusal of the cluster
/// read, or the topic's partitions with the differences negotiated.
/// </summary>
public sealed record PartitionListing
{
    /// <summary>
    /// The constructor is private, so Partitions is null exactly when Result is a failure, and set
    /// exactly when it is a success.
    /// </summary>
    private PartitionListing(IReadOnlyList<PartitionState>? partitions, Result result)
    {
        Partitions = partitions;
        Result = result;
    }

    /// <summary>The partitions in order — unless refused.</summary>
    public IReadOnlyList<PartitionState>? Partitions { get; }

    /// <summary>The used answer's outcome.</summary>
    public Result Result { get; }

    /// <summary>What the cluster answers for a topic's partitions.</summary>
    /// <param name="partitions">The partitions in order.</param>
    public static PartitionListing Described(IReadOnlyList<PartitionState> partitions)
    {
        // A null list throws here, so a success never carries null partitions. An empty list is
        // still a success.
        ArgumentNullException.ThrowIfNull(partitions);

        return new(partitions, Result.Success());
    }

    /// <summary>The cluster read was refused — used.</summary>
    public static PartitionListing Refused(Error error) => new(null, Result.Failure(error));
}
