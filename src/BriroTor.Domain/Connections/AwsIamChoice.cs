namespace BriroTor.Domain.Connections;

/// <summary>The AWS IAM details chosen for an MSK cluster's connections.</summary>
public sealed record AwsIamChoice
{
    /// <summary>The AWS region the broker signs for, when set.</summary>
    public string? Region { get; init; }

    /// <summary>The named profile for sign-in, when set.</summary>
    public string? Profile { get; init; }
}
