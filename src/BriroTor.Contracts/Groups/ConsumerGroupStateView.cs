namespace BriroTor.Contracts.Groups;

/// <summary>
/// Numbers are implicit, so inserting a member renumbers every member after it.
/// </summary>
public enum ConsumerGroupStateView
{
    Unknown,
    Stable,
    Empty,
    Rebalancing,
    Dead,
}
