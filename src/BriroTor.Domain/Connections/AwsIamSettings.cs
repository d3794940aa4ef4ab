/*
 * Carries a required Region and an optional, nullable Profile, both set only at initialization.
 */
using System.Diagnostics.CodeAnalysis;
using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Connections;

public sealed record AwsIamSettings
{
    public required string Region { get; init; }

    public string? Profile { get; init; }
}
