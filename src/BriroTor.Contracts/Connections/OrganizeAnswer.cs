namespace BriroTor.Contracts.Connections;

/// <summary>
/// What moving, renaming, dissolving or marking connections came to: done, or refused for one reason.
/// </summary>
public sealed record OrganizeAnswer
{
    /// <summary>Why nothing changed; null when the change was made.</summary>
    public OrganizeRefusalReason? Refusal { get; init; }

    public static OrganizeAnswer Done() => new();

    public static OrganizeAnswer Refused(OrganizeRefusalReason reason) => new() { Refusal = reason };
}
