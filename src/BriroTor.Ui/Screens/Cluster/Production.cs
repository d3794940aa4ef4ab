using BriroTor.Contracts.Messages;

namespace BriroTor.Ui.Screens.Cluster;

/// <summary>A message produced into a topic, kept for the session with the value as it was typed.</summary>
public sealed record Production
{
    /// <summary>What was sent.</summary>
    public required ProducedMessage Produced { get; init; }

    /// <summary>The value as it was typed.</summary>
    public required string Value { get; init; }
}
