using Jalronor.Sdk.Domain;
using BriroTor.Domain.Groups;

namespace BriroTor.Application.Groups;

/// <summary>
/// Every group a cluster holds, or the account of why there are none.
/// </summary>
/// <remarks>
/// A failed listing and an empty one are different things and are answered differently.
/// </remarks>
public sealed record GroupListing
{
    /// <summary>
    /// Private so that a list always comes with success and null with failure; handlers read
    /// Result.Error only when Groups is null.
    /// </summary>
    private GroupListing(
        IReadOnlyList<ConsumerGroupSummary>? groups,
        Jalronor.Sdk.Domain.Result result)
    {
        Groups = groups;
        Result = result;
    }

    /// <summary>The groups, or <c>null</c> when the call failed before it could be read.</summary>
    public IReadOnlyList<ConsumerGroupSummary>? Groups { get; }

    /// <summary>Whether there was anything to ask -- and if not, why.</summary>
    public Jalronor.Sdk.Domain.Result Result { get; }

    /// <summary>The groups that were found -- possibly an empty, but not an absent, list.</summary>
    public static GroupListing Listed(IReadOnlyList<ConsumerGroupSummary> groups)
    {
        // Null is refused because it means failure; an empty list passes and means there are no
        // groups.
        ArgumentNullException.ThrowIfNull(groups);

        return new GroupListing(groups, Jalronor.Sdk.Domain.Result.Success());
    }

    /// <summary>It was not there to ask, and why.</summary>
    public static GroupListing Refused(Jalronor.Sdk.Domain.Error error) =>
        new(groups: null, Jalronor.Sdk.Domain.Result.Failure(error));
}
