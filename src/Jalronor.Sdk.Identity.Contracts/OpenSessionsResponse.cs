namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// A page of the open sessions of a tenant, with the paging window it answers.
/// </summary>
public sealed record OpenSessionsResponse
{
    /// <summary>
    /// The sessions of the page.
    /// </summary>
    public IReadOnlyList<OpenSessionOfTheAppResponse> Sessions { get; init; } = [];

    /// <summary>
    /// The index of the page.
    /// </summary>
    public required int Page { get; init; }

    /// <summary>
    /// The maximum number of sessions on a page.
    /// </summary>
    public required int Size { get; init; }

    /// <summary>
    /// The total number of sessions.
    /// </summary>
    public required int Total { get; init; }

    /// <inheritdoc />
    public override string ToString() =>
        $"{nameof(OpenSessionsResponse)} {{ {nameof(Page)} = {Page}, {nameof(Sessions)} = {Sessions.Count}, {nameof(Total)} = {Total} }}";
}
