/*
 * Purge outcome for a partition, either Purged or Refused, with Purged as the zero value.
 */
namespace BriroTor.Domain.Topics;

public enum PartitionPurgeState
{
    Purged,
    Refused
}
