using System.Globalization;

namespace BriroTor.Ui.Components.Topics;

/// <summary>
/// The settings whose change can make the cluster erase data sooner
/// </summary>
public static class ConfigRisk
{
    const string TheDeletion = "delete";

    /// <summary>
    /// Whether the change shortens how long the cluster keeps what it already has
    /// </summary>
    public static bool ErasesSooner(string name, string? current, string? next) => name switch
    {
        "retention.ms" or "retention.bytes" => Shorter(current, next, unlimited: true),
        "min.compaction.lag.ms" => Shorter(current, next, unlimited: false),
        "cleanup.policy" => current is not null && !Deletes(current) && next is not null && Deletes(next),
        _ => false
    };

    static bool Shorter(string? current, string? next, bool unlimited)
    {
        // A value that is null or not a number never counts as erasing sooner, so a missing
        // current value is not flagged
        if (!long.TryParse(current, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var was)
            || !long.TryParse(next, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var now))
            return false;

        // on retention `-1` means unlimited
        return unlimited ? now != -1 && (was == -1 || now < was) : now < was;
    }

    /// <summary>
    /// cleanup.policy may be a list like "compact,delete"; the entries are trimmed and matched
    /// regardless of case
    /// </summary>
    static bool Deletes(string policy) => policy.Split(',', StringSplitOptions.TrimEntries)
        .Contains(TheDeletion, StringComparer.OrdinalIgnoreCase);
}
