using Microsoft.Extensions.Localization;
using BriroTor.Contracts.Groups;

namespace BriroTor.Ui.Components.Groups;

/// <summary>
/// The consumer-group state vocabulary, in words — one home for the names the
/// surface shows, so a state reads the same everywhere. A state without
/// a name of its own reads as unknown rather than reaching the screen in its
/// raw form.
/// </summary>
public sealed class GroupStates
{
    /// <summary>
    /// Private and empty, so nothing constructs it. The type exists to give the injected
    /// IStringLocalizer its resource key and to hold the static Worded, keeping every state name in
    /// one catalog.
    /// </summary>
    private GroupStates()
    {
    }

    /// <summary>Names a group's state, in the active language.</summary>
    /// <param name="text">The catalog behind the words.</param>
    /// <param name="state">The state to name.</param>
    public static string Worded(IStringLocalizer<GroupStates> text, ConsumerGroupStateView state)
    {
        // Fails fast on a missing catalog. Without this, the first indexer call would throw a
        // NullReferenceException that names nothing.
        ArgumentNullException.ThrowIfNull(text);
        // The discard arm catches any state outside the four named ones, including a value cast in
        // from a wider enum, so the screen shows the Unknown word and never the raw enum name. A
        // state added later needs its own arm and catalog entry here to be named.
        return state switch
        {
            ConsumerGroupStateView.Stable => text["GroupStates_Stable"],
            ConsumerGroupStateView.Empty => text["GroupStates_Empty"],
            ConsumerGroupStateView.Rebalancing => text["GroupStates_Rebalancing"],
            ConsumerGroupStateView.Dead => text["GroupStates_Dead"],
            _ => text["GroupStates_Unknown"],
        };
    }
}
