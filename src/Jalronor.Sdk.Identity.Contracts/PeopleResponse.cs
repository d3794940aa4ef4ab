namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// A page of the people of a tenant, with the paging window it answers.
/// </summary>
public sealed record PeopleResponse
{
    /// <summary>
    /// The people of the page.
    /// </summary>
    public IReadOnlyList<PersonOfTheAppResponse> People { get; init; } = [];

    /// <summary>
    /// The index of the page.
    /// </summary>
    public required int Page { get; init; }

    /// <summary>
    /// The maximum number of people on a page.
    /// </summary>
    public required int Size { get; init; }

    /// <summary>
    /// The total number of people.
    /// </summary>
    public required int Total { get; init; }

    /// <inheritdoc />
    public override string ToString() =>
        $"{nameof(PeopleResponse)} {{ {nameof(Page)} = {Page}, {nameof(People)} = {People.Count}, {nameof(Total)} = {Total} }}";
}
