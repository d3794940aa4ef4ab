using Jalronor.Sdk.Domain;

using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>
/// The used answer to <see cref="DeletePartitionsHandler"/> — a refusal of the cluster
/// write, or the partitions deleted back to the oldest reading, by exact count.
/// </summary>
public sealed record PurgeReport
{
    /// <summary>
    /// The constructor is private, so Purges is null exactly when Result is a failure.
    /// </summary>
    private PurgeReport(IReadOnlyList<PartitionPurge>? purges, Result result)
    {
        Purges = purges;
        Result = result;
    }

    /// <summary>The partitions in order — unless refused.</summary>
    public IReadOnlyList<PartitionPurge>? Purges { get; }

    /// <summary>The used answer's outcome.</summary>
    public Result Result { get; }

    /// <summary>What the cluster deleted it to.</summary>
    /// <param name="purges">The partitions in order.</param>
    public static PurgeReport Done(IReadOnlyList<PartitionPurge> purges)
    {
        // A null list throws here, so Done never carries null purges. An empty list is still a
        // success.
        ArgumentNullException.ThrowIfNull(purges);

        return new(purges, Result.Success());
    }

    /// <summary>The cluster write was refused — used.</summary>
    public static PurgeReport Refused(Error error) => new(null, Result.Failure(error));
}
