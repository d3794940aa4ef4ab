/*
 * Leader election kinds and election outcomes per partition; Preferred and Elected are zero.
 */
namespace BriroTor.Domain.Topics;

public enum LeaderElectionKind
{
    Preferred,
    Unclean
}

public enum PartitionElectionState
{
    Elected,
    NotNeeded,
    Refused
}
