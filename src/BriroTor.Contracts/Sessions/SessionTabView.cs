namespace BriroTor.Contracts.Sessions;

/// <summary>one tab as the curator sees it — which kind it is, what topic it is on, and which
/// bookmark or group it carries.</summary>
public sealed record SessionTabView
{
    /// <summary>which kind this tab is.</summary>
    public required SessionTabKind Kind { get; init; }

    /// <summary>the topic the tab is on, if any.</summary>
    public string? Topic { get; init; }

    /// <summary>the section the tab belongs to, if any.</summary>
    public SessionSection? Section { get; init; }

    /// <summary>the group's name, if the tab carries one.</summary>
    public string? Group { get; init; }

    /// <summary>the partition the tab follows.</summary>
    public int Partition { get; init; }

    /// <summary>the offset the tab is anchored to.</summary>
    public long Offset { get; init; }
}
