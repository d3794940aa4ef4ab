namespace BriroTor.Domain.Messages;

/// <summary>
/// A half-open run of offsets of one partition, <see cref="From"/> up to but not including
/// <see cref="To"/>, that a backward reading has still to show.
/// </summary>
public sealed record OffsetRun
{
    /// <summary>The first offset of the run.</summary>
    public required long From { get; init; }

    /// <summary>The end of the run, exclusive.</summary>
    public required long To { get; init; }
}
