using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>One concurrent sign-in's metadata, as the user's security pane shows it.</summary>
/// <remarks>
/// No refresh-token digest anywhere on this shape.
/// </remarks>
public sealed record SessionResponse
{
    public required SessionId SessionId { get; init; }

    /// <summary>How this sign-in started: <c>password</c> or <c>google</c>.</summary>
    public required string WayIn { get; init; }

    public required DateTimeOffset StartedOn { get; init; }

    /// <summary>The last rotation.</summary>
    public required DateTimeOffset RenewedOn { get; init; }

    /// <summary>Raw client user agent, unvalidated and never parsed.</summary>
    public string? Agent { get; init; }

    /// <summary>Raw client IP, unvalidated, the same as <see cref="Agent"/>.</summary>
    public string? Address { get; init; }

    /// <summary>
    /// Prints only SessionId and WayIn, so the raw, unvalidated Agent and Address never reach a log
    /// line through ToString.
    /// </summary>
    public override string ToString() => $"{nameof(SessionResponse)} {{ {nameof(SessionId)} = {Identifier.ToCanonicalString(SessionId)}, {nameof(WayIn)} = {WayIn} }}";
}
