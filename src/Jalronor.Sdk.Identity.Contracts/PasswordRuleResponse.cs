namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// One password rule.
/// </summary>
public sealed record PasswordRuleResponse
{
    /// <summary>
    /// The rule's kind.
    /// </summary>
    public required string Kind { get; init; }

    /// <summary>
    /// The rule's value.
    /// </summary>
    public required int Value { get; init; }
}
