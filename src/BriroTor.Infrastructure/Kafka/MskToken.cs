namespace BriroTor.Infrastructure.Kafka;

/// <summary>A signed AWS MSK IAM bearer token, with its absolute expiry instant.</summary>
sealed record MskToken
{
    public required string Value { get; init; }
    public required DateTimeOffset ExpiresAt { get; init; }

    /// <summary>
    /// Replaces the generated record ToString, which would print Value; shows expiry only.
    /// </summary>
    public override string ToString() => $"{nameof(MskToken)} {{ {nameof(ExpiresAt)} = {ExpiresAt:O} }}";
}
