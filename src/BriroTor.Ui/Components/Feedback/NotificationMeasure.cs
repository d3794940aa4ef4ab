/*
 * Immutable record pairing a required Fit count with a required Overflows flag.
 */
namespace BriroTor.Ui.Components.Feedback;

public sealed record NotificationMeasure
{
    public required int Fit    { get; init; }

    public required bool Overflows { get; init; }
}
