/*
 * Topic session sections and split orientations; Messages and Vertical are the zero values.
 */
namespace BriroTor.Domain.Sessions;

public enum TopicSessionSection
{
    Messages,
    Partitions,
    Configuration
}

public enum SessionSplitOrientation
{
    Vertical,
    Horizontal
}
