/*
 * Wraps the outcome of reading ongoing partition reassignments: Read pairs a non-null list with a
 * successful Result, while Refused pairs an error with a failed Result.
 */
namespace BriroTor.Application.Clusters;

using Jalronor.Sdk.Domain;

public sealed record ReassignmentsReading
{
    private ReassignmentsReading(IReadOnlyList<OngoingReassignment> reassignments, Result result)
    {
        Reassignments = reassignments;
        Result = result;
    }

    public IReadOnlyList<OngoingReassignment> Reassignments { get; }

    public Result Result { get; }

    public static ReassignmentsReading Read(IReadOnlyList<OngoingReassignment> reassignments)
    {
        ArgumentNullException.ThrowIfNull(reassignments);
        return new ReassignmentsReading(reassignments, Result.Success());
    }

    public static ReassignmentsReading Refused(Error error)
    {
        // A refused reading holds no list, so callers check Result before reading Reassignments.
        return new ReassignmentsReading(null!, Result.Failure(error));
    }
}
