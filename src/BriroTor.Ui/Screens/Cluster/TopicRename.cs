/*
 * Immutable value with record equality that holds a source name, a target name and whether the
 * source was deleted; all three must be set when it is created.
 */
namespace BriroTor.Ui.Screens.Cluster;

public sealed record TopicRename
{
    public required string Source { get; init; }
    public required string Target { get; init; }
    public required bool SourceDeleted { get; init; }
}
