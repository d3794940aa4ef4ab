namespace BriroTor.Contracts.Groups;

/// <summary>
/// One consumer group in the lag radar, already reduced from the
/// Kafka wire <c>ErrorCode</c>+<c>GroupState</c> pair to the state view the UI
/// colors by. The literal Kafka strings never leave the service.
/// </summary>
public sealed record ConsumerGroupSummaryView
{
    /// <summary>The group id (unique per cluster).</summary>
    public required string Id { get; init; }

    /// <summary>
    /// The group's state: Empty / Stable / Dead / the rebalance states, or
    /// Unknown when the broker reported an error code that has no named state.
    /// </summary>
    public required ConsumerGroupStateView State { get; init; }
}
