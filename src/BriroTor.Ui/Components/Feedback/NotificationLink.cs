/*
 * Immutable record for a labelled link with a click callback.
 */
using Microsoft.AspNetCore.Components;

namespace BriroTor.Ui.Components.Feedback;

public sealed record NotificationLink
{
    public required string Label { get; init; }

    public EventCallback OnClick { get; init; }
}
