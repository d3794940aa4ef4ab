using System.Globalization;
using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Topics;

/// <summary>
/// Everything needed to ask the broker for a topic: its <see cref="Name"/>, the number of
/// <see cref="Partitions"/> it is split into, the <see cref="ReplicationFactor"/> of each partition and
/// the <see cref="Configs"/> that adjust the brokers per topic.
///
/// <see cref="TryCreate"/> does not stop at the first invalid thing: it reports them all, because the
/// form lets one correct everything at once. It does not consult the brokers either: the number of
/// running brokers is given to it, and the replication factor is verified to be at least one and not
/// more than that number.
///
/// Pure value: it depends only on text and rules, so the whole rule is tested without a broker behind it.
/// </summary>
public sealed partial record TopicSpec
{
    /// <summary>The most partitions a topic accepts.</summary>
    public const int MaximumPartitions = 10_000;

    /// <summary>
    /// The value with which Kafka means unlimited for the two retention settings: keeping records until
    /// what is in disk runs out or for ever.
    /// </summary>
    public const long Unlimited = -1;

    /// <summary>The setting of <see cref="TopicOptions.RetentionMs"/> in the broker's vocabulary.</summary>
    private const string RetentionMsName = "retention.ms";

    /// <summary>The setting of <see cref="TopicOptions.RetentionBytes"/> in the broker's vocabulary.</summary>
    private const string RetentionBytesName = "retention.bytes";

    /// <summary>The setting of <see cref="TopicOptions.Cleanup"/> in the broker's vocabulary.</summary>
    private const string CleanupPolicyName = "cleanup.policy";

    /// <summary>The setting of <see cref="TopicOptions.MinInSyncReplicas"/> in the broker's vocabulary.</summary>
    private const string MinInSyncName = "min.insync.replicas";

    /// <summary>The topic's name.</summary>
    public TopicName Name { get; }

    /// <summary>How many partitions the topic is split into.</summary>
    public int Partitions { get; }

    /// <summary>In how many brokers each partition is stored.</summary>
    public int ReplicationFactor { get; }

    /// <summary>
    /// The settings with which the topic is born, in the broker's vocabulary. Only the ones written are
    /// here: a setting this form does not know stays as the broker assumes it, whatever it is.
    /// </summary>
    public IReadOnlyDictionary<string, string> Configs { get; }

    private TopicSpec(TopicName name, int partitions, int replicationFactor, IReadOnlyDictionary<string, string> configs)
    {
        Name = name;
        Partitions = partitions;
        ReplicationFactor = replicationFactor;
        Configs = configs;
    }

    /// <summary>
    /// Assembles a topic to create, validating its name, its partitions and its replication
    /// factor against <paramref name="brokers"/>, the number of running brokers.
    /// </summary>
    /// <returns>
    /// <c>true</c> and <paramref name="spec"/> if there is no impediment; <c>false</c> and the
    /// <paramref name="errors"/> found otherwise.
    /// </returns>
    public static bool TryCreate(string name, int partitions, int replicationFactor, int brokers, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out TopicSpec? spec, out IReadOnlyList<Error> errors)
    {
        return TryCreate(name, partitions, replicationFactor, brokers, TopicOptions.None, out spec, out errors);
    }

    /// <summary>
    /// The settings the form adds on top of the mandatory ones are validated the same way: the ones the
    /// brokers have a setting for are translated to it, and the free ones pass on as written.
    /// </summary>
    public static bool TryCreate(string name, int partitions, int replicationFactor, int brokers, TopicOptions options, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out TopicSpec? spec, out IReadOnlyList<Error> errors)
    {
        // A null options is the caller's fault and throws instead of joining the reported errors.
        ArgumentNullException.ThrowIfNull(options);

        List<Error> found = [];

        // A bad name does not stop the checks, so the rest are still reported. In that case
        // validated stays null.
        if (!TopicName.TryParse(name, out TopicName? validated, out Error? nameError))
        {
            found.Add(nameError);
        }

        if (partitions is < 1 or > MaximumPartitions)
        {
            found.Add(TopicErrors.PartitionsOutOfRange());
        }

        // With brokers at zero or below, every factor is refused. Example: 3 brokers accept a
        // factor of 1 to 3, and 4 is refused.
        if (replicationFactor is < 1 || replicationFactor > brokers)
        {
            found.Add(TopicErrors.ReplicationOutOfRange(brokers));
        }

        // The keys are ordinal, so "Retention.ms" and "retention.ms" are two different entries.
        Dictionary<string, string> configs = new(StringComparer.Ordinal);
        // The broker's setting name doubles as the field named in the error.
        Retention(options.RetentionMs, RetentionMsName, RetentionMsName, configs, found);
        Retention(options.RetentionBytes, RetentionBytesName, RetentionBytesName, configs, found);

        if (options.Cleanup is { } cleanup)
        {
            // An undefined policy value throws in ValueOf rather than being reported.
            configs[CleanupPolicyName] = ValueOf(cleanup);
        }

        if (options.MinInSyncReplicas is { } minInSync)
        {
            // The broker's requirement: at least one and not more than the copies of each partition,
            // because a topic that asks for more copies of a write's confirmation than it has got
            // refuses every write the same. A replication factor not decided yet (zero while awaited)
            // does not make the window smaller than the lowest number the broker accepts.
            if (minInSync is < 1 || minInSync > Math.Max(replicationFactor, 1))
            {
                // The error carries the factor as given, which may be zero. Example: a factor of 3
                // accepts 1 to 3, and with a factor of 0 only 1 passes.
                found.Add(TopicErrors.MinInSyncOutOfRange(replicationFactor));
            }
            else
            {
                // The invariant culture keeps the digits free of any locale's formatting.
                configs[MinInSyncName] = minInSync.ToString(CultureInfo.InvariantCulture);
            }
        }

        // Written last: a setting the other fields already gave cannot be given twice by a line of
        // the free ones.
        if (Others(options, configs) is { } refused)
        {
            // At most one error comes from the free lines, because the first bad line stops the
            // rest.
            found.Add(refused);
        }

        errors = found;
        // validated is non-null here, because a failed name would have added an error.
        spec = found.Count == 0 ? new TopicSpec(validated!, partitions, replicationFactor, configs) : null;
        return spec is not null;
    }

    /// <summary>
    /// The name the broker expects for each way of cleaning up: a name that ends up being another one
    /// (or none at all) creates a topic of a kind nobody asked for.
    /// </summary>
    private static string ValueOf(CleanupPolicy cleanup) => cleanup switch
    {
        CleanupPolicy.Delete => "delete",
        CleanupPolicy.Compact => "compact",
        CleanupPolicy.CompactAndDelete => "compact,delete",
        _ => throw new ArgumentOutOfRangeException(nameof(cleanup), cleanup, "The policy of cleanup is not one Kafka has.")
    };

    /// <summary>A retention fits if it is above zero or it is the number that means unlimited.</summary>
    private static void Retention(long? value, string entry, string field, Dictionary<string, string> configs, List<Error> refused)
    {
        switch (value)
        {
            case null:
                return;
            // -1 is Unlimited. 0 and any other negative, such as -2, are refused.
            case > 0 or Unlimited:
                configs[entry] = value.Value.ToString(CultureInfo.InvariantCulture);
                return;
            default:
                refused.Add(TopicErrors.RetentionInvalid(field));
                return;
        }
    }

    /// <summary>
    /// One setting per line, the same writing the broker uses. What is not <c>name=value</c>,
    /// repeats itself or repeats a setting a field of the form already gave does not pass, because
    /// what would land in the record is not something the form decided.
    /// </summary>
    private static Error? Others(TopicOptions options, Dictionary<string, string> configs)
    {
        if (string.IsNullOrWhiteSpace(options.OtherConfigs))
        {
            return null;
        }

        Dictionary<string, string> free = new(StringComparer.Ordinal);
        // The Trim below also drops a trailing '\r', so lines ending in "\r\n" parse the same.
        foreach (string line in options.OtherConfigs.Split('\n'))
        {
            string entry = line.Trim();
            if (entry.Length == 0)
            {
                continue;
            }

            // Only the first '=' splits: "a=b=c" gives the name "a" and the value "b=c".
            int separator = entry.IndexOf('=', StringComparison.Ordinal);
            // A line without '=', or one starting with it, gives an empty name and is refused.
            string name = separator < 0 ? string.Empty : entry[..separator].Trim();

            if (name.Length == 0)
            {
                return TopicErrors.ConfigLineInvalid(entry);
            }
            if (free.ContainsKey(name) || FilledByAField(name, options))
            {
                return TopicErrors.ConfigDuplicated(name);
            }

            // An empty value after '=' is kept as written.
            free[name] = entry[(separator + 1)..].Trim();
        }

        // These are copied only after every line has passed, so a refused block adds none of its
        // lines.
        foreach ((string name, string value) in free)
        {
            configs[name] = value;
        }

        return null;
    }

    /// <summary>
    /// Whether <paramref name="name"/> is a setting a field of the form already gave: the retentions,
    /// the cleanup policy and min.insync.replicas, each only when its field is filled.
    /// </summary>
    private static bool FilledByAField(string name, TopicOptions options) => name switch
    {
        RetentionMsName => options.RetentionMs is not null,
        RetentionBytesName => options.RetentionBytes is not null,
        CleanupPolicyName => options.Cleanup is not null,
        MinInSyncName => options.MinInSyncReplicas is not null,
        _ => false,
    };
}
