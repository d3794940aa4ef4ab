using System.Text.Json.Serialization;

namespace BriroTor.Infrastructure.Sessions;

/// <summary>
/// One restorable desktop session: the connection and the tabs open on it, saved to disk so the
/// desktop can bring the user back exactly where they left off.
/// </summary>
internal sealed record SessionRecord
{
    /// <summary>The connection the tabs are open on; a session is restored against this saved connection.</summary>
    public required Guid Connection { get; init; }

    /// <summary>Whether the tool window was open when the session was last saved.</summary>
    public required bool ToolWindowOpen { get; init; }

    /// <summary>The first group's tabs, in the order the user arranged them.</summary>
    public required IReadOnlyList<TabRecord> Tabs { get; init; }

    /// <summary>The index in <see cref="Tabs"/> of the tab in front, or null when there is none.</summary>
    public int? Selected { get; init; }

    /// <summary>The second group's tabs when the workspace was split into two, or null when it was not.</summary>
    public TabGroupRecord? Second { get; init; }

    /// <summary>Which group had the focus when a split existed, or null when there is no split to have focus in.</summary>
    public int? FocusedGroup { get; init; }

    /// <summary>The split orientation when split, or null when there is no split.</summary>
    public string? Orientation { get; init; }
}

/// <summary>
/// One tab group's tabs and the tab in front in it.
/// </summary>
internal sealed record TabGroupRecord
{
    /// <summary>The group's tabs, in the order the user arranged them.</summary>
    public required IReadOnlyList<TabRecord> Tabs { get; init; }

    /// <summary>The index in <see cref="Tabs"/> of the tab in front, or null when there is none.</summary>
    public int? Selected { get; init; }
}

/// <summary>
/// One open tab: enough to rebuild what it showed, which is why the fields differ by kind.
/// </summary>
internal sealed record TabRecord
{
    /// <summary>
    /// These strings are what Kind holds in the session file, so renaming one leaves sessions saved
    /// before the change carrying a value that no longer equals any of these constants. Add a new
    /// kind rather than reusing or altering an existing string.
    /// </summary>
    public const string TopicKind   = "topic";
    /// <summary>
    /// A group tab, the kind whose Group field names the consumer group it streamed as.
    /// </summary>
    public const string GroupKind   = "group";
    /// <summary>
    /// A message tab, the kind identified by Partition and Offset together, so both need to be
    /// present to point at one message.
    /// </summary>
    public const string MessageKind = "message";

    /// <summary>Which of the three kinds of tab this is - one of the <c>*Kind</c> constants.</summary>
    public required string Kind { get; init; }

    /// <summary>The topic the tab is open on.</summary>
    public string? Topic { get; init; }

    /// <summary>The subject area the topic belongs to, when it is open on one.</summary>
    public string? Section { get; init; }

    /// <summary>The consumer group the tab streamed as.</summary>
    public string? Group { get; init; }

    /// <summary>The message's partition; together with the offset this identifies it.</summary>
    public int? Partition { get; init; }

    /// <summary>The message's offset within its partition.</summary>
    public long? Offset { get; init; }
}
