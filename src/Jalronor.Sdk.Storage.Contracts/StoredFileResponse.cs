/*
 * Metadata for one stored file. State holds one of the four lifecycle strings declared at the top,
 * and Visibility holds a StoredFileVisibility value.
 */
namespace Jalronor.Sdk.Storage.Contracts;

/// <summary>
/// File metadata as the service returns it. The bytes are deliberately not included.
/// </summary>
public sealed record StoredFileResponse
{
    /// <summary>
    /// These are the values State takes, written as lowercase strings.
    /// </summary>
    public const string Pending = "pending";
    public const string Available = "available";
    public const string Deleting = "deleting";
    public const string Deleted = "deleted";

    public required Guid Id { get; init; }

    public required string Name { get; init; }

    public required string ContentType { get; init; }

    public required long SizeInBytes { get; init; }

    public string? Sha256 { get; init; }

    public required Guid OwnerId { get; init; }

    public required DateTimeOffset CreatedOn { get; init; }

    /// <summary>
    /// This is nullable and not required, unlike CreatedOn.
    /// </summary>
    public DateTimeOffset? AvailableOn { get; init; }

    public required string State { get; init; }

    /// <summary>
    /// The default is an empty array, so a file with no tags gives an empty list, not null.
    /// </summary>
    public IReadOnlyList<FileTagResponse> Tags { get; init; } = Array.Empty<FileTagResponse>();

    /// <summary>
    /// When not set, this is StoredFileVisibility.Private.
    /// </summary>
    public string Visibility { get; init; } = StoredFileVisibility.Private;

    public string? PublicUrl { get; init; }
}
