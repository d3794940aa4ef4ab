namespace BriroTor.Contracts.Sessions;

/// <summary>one group of tabs.</summary>
public sealed record TabGroupView
{
    /// <summary>the tabs in the group.</summary>
    public required IReadOnlyList<SessionTabView> Tabs { get; init; }

    /// <summary>which entry of the group is selected, or `null` if none is.</summary>
    public int? Selected { get; init; }
}
