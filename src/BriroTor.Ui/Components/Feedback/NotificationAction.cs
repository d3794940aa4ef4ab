/*
 * Immutable record for a notification action: a required label, a disabled flag and a click
 * callback.
 */
using Microsoft.AspNetCore.Components;

namespace BriroTor.Ui.Components.Feedback;

public sealed record NotificationAction
{
    public required string Label { get; init; }

    public bool Disabled { get; init; }

    public EventCallback OnClick { get; init; }
}
