using System;
using System.Collections.Generic;
using BriroTor.Application.Clusters;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>
/// The versions and the message formats of the Kafka protocol the own client talks.
/// </summary>
internal static class ProtocolVersions
{
    /// <summary>The lowest and the highest version from which this client formats a message, and at which of them its header turns flexible.</summary>
    private static readonly Dictionary<KafkaApi, (short Lowest, short Highest, short FlexibleFrom)> Known = new()
    {
        [KafkaApi.ApiVersions] = (0, 3, 3),

        // SaslHandshake never turns flexible.
        [KafkaApi.SaslHandshake] = (1, 1, short.MaxValue),

        [KafkaApi.SaslAuthenticate] = (0, 2, 2),
        [KafkaApi.DescribeLogDirs] = (1, 4, 2),
        [KafkaApi.AlterPartitionReassignments] = (0, 0, 0),
        [KafkaApi.ListPartitionReassignments] = (0, 0, 0),
    };

    /// <summary>Refuses an API that the broker omits, narrows the version to what the broker and this client both may say otherwise.</summary>
    public static short Choose(BrokerApiVersions broker, KafkaApi api)
    {
        (short lowest, short highest, _) = Known[api];
        ApiVersionRange? range = broker.RangeOf(api);
        // The chosen version is the highest both sides allow. For example, with a client range of
        // 1 to 4 and a broker range of 0 to 3, the choice is 3.
        short chosen = range is null ? (short)-1 : Math.Min(highest, range.Max);
        // Refuses the API when the broker omits it, and also when the two ranges do not overlap.
        if (range is null || chosen < Math.Max(lowest, range.Min))
        {
            throw new ProtocolRefusal(ProtocolErrors.ApiUnsupported(api));
        }

        return chosen;
    }

    /// <summary>Whether a version formats its arrays and strings as COMPACT with tagged fields and a flexible header.</summary>
    public static bool IsFlexible(KafkaApi api, short version) => version >= Known[api].FlexibleFrom;

    /// <summary>Whether the response header of the version carries a tagged field section; that of ApiVersions never does.</summary>
    public static bool HasFlexibleResponseHeader(KafkaApi api, short version) => api != KafkaApi.ApiVersions && IsFlexible(api, version);
}
