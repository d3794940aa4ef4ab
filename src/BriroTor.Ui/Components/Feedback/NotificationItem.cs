/*
 * Immutable record describing one notification, with a required id, kind and title, plus optional
 * text, error, action, links and an expanded flag.
 */
using Microsoft.AspNetCore.Components;

namespace BriroTor.Ui.Components.Feedback;

public enum NotificationKind
{
    Info,
    Success,
    Warning,
    Error
}

public sealed record NotificationItem
{
    public required Guid          Id      { get; init; }
    public required NotificationKind Kind { get; init; }

    public required string Title { get; init; }

    public string? Text  { get; init; }
    public string? Error { get; init; }

    public NotificationAction? Action { get; init; }

    /// <summary>
    /// Defaults to an empty list, so the list can be enumerated without a null check.
    /// </summary>
    public IReadOnlyList<NotificationLink> Links { get; init; } = [];

    public bool Expanded { get; init; }
}
