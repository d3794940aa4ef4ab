namespace BriroTor.Application.Clusters;

/// <summary>The advertised contract one broker answered — in practice the same small set on every broker
/// in a cluster.</summary>
public sealed record BrokerApiVersions
{
    public required int BrokerId { get; init; }

    /// <summary>
    /// When an API is listed twice, RangeOf gives the first; an unlisted API gives null.
    /// </summary>
    public required IReadOnlyList<ApiVersionRange> Apis { get; init; }

    /// <summary>The advertised range for one API, if the broker lists it.</summary>
    public ApiVersionRange? RangeOf(KafkaApi api) => Apis.FirstOrDefault(range => range.Api == api);
}
