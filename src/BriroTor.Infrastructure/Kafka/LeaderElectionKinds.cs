using Confluent.Kafka;
using BriroTor.Domain.Topics;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>The domain's kinds of leader election, as the client library asks for them.</summary>
internal static class LeaderElectionKinds
{
    /// <summary>The library's election type of the same name.</summary>
    public static ElectionType ToElectionType(this LeaderElectionKind kind) => kind switch
    {
        LeaderElectionKind.Preferred => ElectionType.Preferred,
        LeaderElectionKind.Unclean => ElectionType.Unclean,
        _ => throw new ArgumentOutOfRangeException(nameof(kind), kind, "The election is not one Garvotec knows."),
    };
}
