using Jalronor.Sdk.Domain;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>
/// What the cluster answered to an election of leaders: the decision reached for each partition, or the one
/// thing that stopped the election from being considered at all.
/// </summary>
public sealed record ElectionReport
{
    /// <summary>
    /// The constructor is private, so a report has only two shapes: elections with success, or no
    /// elections with a failure. Readers rely on a null Elections meaning Result carries an error.
    /// </summary>
    private ElectionReport(IReadOnlyList<PartitionElection>? elections, Result result)
    {
        Elections = elections;
        Result = result;
    }

    /// <summary>
    /// The election was considered for <paramref name="requested"/>, and <paramref name="answered"/> is the
    /// decision the cluster reached for each partition it answered, once the wait for the new leaders
    /// ended as <paramref name="status"/> says.
    /// </summary>
    public ElectionReport(IReadOnlyList<int> requested, IEnumerable<PartitionElection> answered, ElectionStatus status)
        : this([.. answered], Result.Success())
    {
        ArgumentNullException.ThrowIfNull(requested);

        Requested = requested;
        Status = status;
    }

    /// <summary>The partitions the election was asked for; empty for a report built by a factory.</summary>
    public IReadOnlyList<int> Requested { get; } = [];

    /// <summary>How the wait for the elected leaders ended.</summary>
    public ElectionStatus Status { get; }

    /// <summary>The decision reached for each partition that needed one, or null when the election could not conclude.</summary>
    public IReadOnlyList<PartitionElection>? Elections { get; }

    /// <summary>Whether the election was considered. Failed when it could not be, with the reason.</summary>
    public Result Result { get; }

    /// <summary>The election was considered; <paramref name="elections"/> is the decision reached for each partition.</summary>
    public static ElectionReport Done(IReadOnlyList<PartitionElection> elections)
    {
        // Refusing null here keeps a non-null Elections equivalent to success.
        ArgumentNullException.ThrowIfNull(elections);

        return new(elections, Result.Success());
    }

    /// <summary>The election could not be considered.</summary>
    public static ElectionReport Refused(Error error) => new(null, Result.Failure(error));
}
