namespace Jalronor.Sdk.Domain;

/// <summary>
/// A coded refusal: what was refused, in a code callers can match on, a sentence for people, and
/// the subjects (fields, names) it is about.
/// </summary>
public sealed record Error
{
    /// <summary>Gets the stable code callers match on, such as <c>security.permission_denied</c>.</summary>
    public required string Code { get; init; }

    /// <summary>Gets the sentence that explains the refusal.</summary>
    public string Message { get; init; } = string.Empty;

    /// <summary>Gets what the refusal is about, such as the field it names; empty when it names nothing.</summary>
    public IReadOnlyList<string> Subjects { get; init; } = [];
}
