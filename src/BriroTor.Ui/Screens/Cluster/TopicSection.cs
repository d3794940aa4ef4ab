namespace BriroTor.Ui.Screens.Cluster;

/// <summary>
/// The sections of a topic tab; the names double as the tab keys and element ids.
/// </summary>
public enum TopicSection
{
    Messages = 0,
    Partitions = 1,
    Configuration = 2,
}
