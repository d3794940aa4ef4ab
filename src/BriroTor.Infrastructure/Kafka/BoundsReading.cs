using System.Collections.Generic;
using Jalronor.Sdk.Domain;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// One topic's per-partition watermark bounds, or the refusal explaining
/// why a reading could not be produced.
/// </summary>
internal sealed record BoundsReading
{
    /// <summary>
    /// Null when no reading was taken, so the topic never looks empty.
    /// </summary>
    public IReadOnlyList<PartitionBounds>? Bounds { get; init; }

    /// <summary>
    /// The reason the display shows when Bounds is absent.
    /// </summary>
    public Error? Refusal { get; init; }
}
