using System;
using System.Collections.Generic;
using Jalronor.Sdk.Domain;

namespace BriroTor.Application.Clusters;

/// <summary>
/// Where each broker's bytes live, and whether those brokers answered.
/// </summary>
public sealed record LogDirsReading
{
    /// <summary>The brokers answered.</summary>
    public static LogDirsReading Read(IReadOnlyList<BrokerLogDirs> brokers)
    {
        // An empty list is still a successful read; only null is rejected.
        ArgumentNullException.ThrowIfNull(brokers);
        return new LogDirsReading(brokers, Result.Success());
    }

    /// <summary>Reading could not be performed.</summary>
    public static LogDirsReading Refused(Error error)
    {
        return new LogDirsReading(null, Result.Failure(error));
    }

    /// <summary>
    /// Private, so Brokers is null exactly when Result is a failure. Check Result before Brokers.
    /// </summary>
    private LogDirsReading(IReadOnlyList<BrokerLogDirs>? brokers, Result result)
    {
        Brokers = brokers;
        Result = result;
    }

    /// <summary>
    /// The outcome of reading.
    /// </summary>
    public Result Result { get; }

    /// <summary>
    /// One entry per broker that answered, or <c>null</c> when the read was
    /// refused.
    /// </summary>
    public IReadOnlyList<BrokerLogDirs>? Brokers { get; }
}
