/*
 * A name and value pair, both required, listed in a stored file's Tags.
 */
namespace Jalronor.Sdk.Storage.Contracts;

public sealed record FileTagResponse
{
    public required string Name { get; init; }

    public required string Value { get; init; }
}
