using System;
using System.Collections.Generic;
using Jalronor.Sdk.Domain;

namespace BriroTor.Application.Clusters;

/// <summary>
/// How a reassignment came out.
/// </summary>
public sealed record ReassignmentReport
{
    /// <summary>Applied.</summary>
    public static ReassignmentReport Answered(IReadOnlyList<ReplicaChangeAnswered> partitions)
    {
        // An empty list is a success in which the cluster answered for no partitions.
        ArgumentNullException.ThrowIfNull(partitions);
        return new ReassignmentReport(partitions, Result.Success());
    }

    /// <summary>Refused.</summary>
    public static ReassignmentReport Refused(Error error)
    {
        return new ReassignmentReport(null, Result.Failure(error));
    }

    /// <summary>
    /// Private, so Partitions is null exactly when Result is a failure.
    /// </summary>
    private ReassignmentReport(IReadOnlyList<ReplicaChangeAnswered>? partitions, Result result)
    {
        Partitions = partitions;
        Result = result;
    }

    /// <summary>
    /// The outcome of running.
    /// </summary>
    public Result Result { get; }

    /// <summary>
    /// The partitions the cluster answered for, or <c>null</c> when it
    /// refused.
    /// </summary>
    public IReadOnlyList<ReplicaChangeAnswered>? Partitions { get; }
}
