namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// A page of members of a tenant, with the paging window it answers.
/// </summary>
public sealed record MembersResponse
{
    /// <summary>
    /// The members of the page.
    /// </summary>
    public IReadOnlyList<MemberResponse> Members { get; init; } = [];

    /// <summary>
    /// The index of the page.
    /// </summary>
    public required int Page { get; init; }

    /// <summary>
    /// The maximum number of members on a page.
    /// </summary>
    public required int Size { get; init; }

    /// <summary>
    /// The total number of members.
    /// </summary>
    public required int Total { get; init; }

    /// <inheritdoc />
    public override string ToString() =>
        $"{nameof(MembersResponse)} {{ {nameof(Page)} = {Page}, {nameof(Members)} = {Members.Count}, {nameof(Total)} = {Total} }}";
}
