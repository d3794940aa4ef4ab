namespace BriroTor.Contracts.Messages;

/// <summary>one part of a record — its key or its value — handed to the curator.</summary>
public sealed record BodyView
{
    /// <summary>which kind of part this is.</summary>
    public required BodyViewKind Kind { get; init; }

    /// <summary>the shown text; whether it was cut lives in `Cut`, not here.</summary>
    public required string Text { get; init; }

    /// <summary>the part's own total byte length.</summary>
    public required long Size { get; init; }

    /// <summary>the human size spelling.</summary>
    public required string SizeShown { get; init; }

    /// <summary>whether the shown text stops short of the part entirely.</summary>
    public required bool Cut { get; init; }
}
