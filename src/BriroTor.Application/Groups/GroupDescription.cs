using Jalronor.Sdk.Domain;
using BriroTor.Domain.Groups;

namespace BriroTor.Application.Groups;

/// <summary>
/// A consumer group, or the account of why there is not one.
/// </summary>
/// <remarks>
/// The two carry different things, and one of them may be absent without the call failing: a
/// group that does not exist is not a fault, and reporting it as one would tell a caller that
/// something is wrong when everything is working as intended.  So the group answers through the
/// nullable property while the result answers whether there was anything to ask.
/// </remarks>
public sealed record GroupDescription
{
    /// <summary>
    /// Private so that only Described and Refused build one: a group always comes with success and
    /// a null group with failure, so callers can test Group for null instead of Result.
    /// </summary>
    private GroupDescription(
        ConsumerGroupDetail? group,
        Jalronor.Sdk.Domain.Result result)
    {
        Group = group;
        Result = result;
    }

    /// <summary>The group, or <c>null</c> when the call failed before it could be read.</summary>
    public ConsumerGroupDetail? Group { get; }

    /// <summary>Whether there was anything to ask -- and if not, why.</summary>
    public Jalronor.Sdk.Domain.Result Result { get; }

    /// <summary>The group that was asked for.</summary>
    public static GroupDescription Described(ConsumerGroupDetail group)
    {
        // A null group here would read as a failure with no error to explain it.
        ArgumentNullException.ThrowIfNull(group);

        return new GroupDescription(group, Jalronor.Sdk.Domain.Result.Success());
    }

    /// <summary>It was not there to ask, and why.</summary>
    public static GroupDescription Refused(Jalronor.Sdk.Domain.Error error) =>
        new(group: null, Jalronor.Sdk.Domain.Result.Failure(error));
}
