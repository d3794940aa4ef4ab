/*
 * Consumer group states; Unknown is the first member and so the default value.
 */
namespace BriroTor.Domain.Groups;

public enum ConsumerGroupState
{
    Unknown,
    Stable,
    Empty,
    Rebalancing,
    Dead
}
