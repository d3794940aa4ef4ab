// Stands in for a Kafka broker: the topic and broker configs, their defaults and where each value comes from.
using System.Globalization;

namespace KafkaBroker;

/// <summary>A config entry as DescribeConfigs answers it; Source as the protocol numbers it.</summary>
internal sealed record ConfigEntry(string Name, string? Value, bool ReadOnly, sbyte Source, bool Sensitive);

/// <summary>The topic configs a topic may override, with their defaults, and the broker configs.</summary>
internal static class TopicConfigs
{
    public const sbyte DynamicTopic = 1, StaticBroker = 4, Default = 5;

    /// <summary>
    /// Only these topic configs are known here, so a name Kafka accepts but this list lacks, such
    /// as segment.jitter.ms, is answered as unknown.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, string> Defaults = new Dictionary<string, string>(StringComparer.Ordinal)
    {
        ["cleanup.policy"] = "delete",
        ["compression.type"] = "producer",
        ["delete.retention.ms"] = "86400000",
        ["file.delete.delay.ms"] = "60000",
        ["flush.messages"] = "9223372036854775807",
        ["flush.ms"] = "9223372036854775807",
        ["index.interval.bytes"] = "4096",
        ["max.compaction.lag.ms"] = "9223372036854775807",
        ["max.message.bytes"] = "1048588",
        ["message.timestamp.type"] = "CreateTime",
        ["min.cleanable.dirty.ratio"] = "0.5",
        ["min.compaction.lag.ms"] = "0",
        ["min.insync.replicas"] = "1",
        ["preallocate"] = "false",
        ["retention.bytes"] = "-1",
        ["retention.ms"] = "604800000",
        ["segment.bytes"] = "1073741824",
        ["segment.ms"] = "604800000",
        ["unclean.leader.election.enable"] = "false",
    };

    private static readonly Dictionary<string, string[]> Choices = new(StringComparer.Ordinal)
    {
        ["cleanup.policy"] = ["delete", "compact"],
        ["compression.type"] = ["producer", "uncompressed", "gzip", "snappy", "lz4", "zstd"],
        ["message.timestamp.type"] = ["CreateTime", "LogAppendTime"],
    };

    /// <summary>Why a value may not be set, or null when it may.</summary>
    public static string? Check(string name, string? value)
    {
        if (!Defaults.TryGetValue(name, out var fallback)) return $"Unknown topic config name: {name}";
        if (value is null) return $"Null value not supported for topic config {name}.";
        // Values are only parsed as the default's type. Kafka also checks ranges, so a
        // min.insync.replicas of 0 or a min.cleanable.dirty.ratio above 1 passes here but fails
        // there.
        var fits = Choices.TryGetValue(name, out var choices)
            ? value.Split(',', StringSplitOptions.TrimEntries).All(choices.Contains) && (name == "cleanup.policy" || !value.Contains(','))
            : bool.TryParse(fallback, out _) ? bool.TryParse(value, out _)
            : long.TryParse(fallback, out _) ? long.TryParse(value, CultureInfo.InvariantCulture, out _)
            : double.TryParse(value, CultureInfo.InvariantCulture, out _);
        return fits ? null : $"Invalid value {value} for configuration {name}.";
    }

    /// <summary>Every config of a topic: its override where it has one, else the default.</summary>
    public static IEnumerable<ConfigEntry> Of(Topic topic) =>
        Defaults.Select(d => topic.Overrides.TryGetValue(d.Key, out var value)
            ? new ConfigEntry(d.Key, value, false, DynamicTopic, false)
            : new ConfigEntry(d.Key, d.Value, false, Default, false));

    /// <summary>The configs of a broker, all read-only here.</summary>
    public static IEnumerable<ConfigEntry> OfBroker(int broker, Cluster cluster) =>
    [
        new("broker.id", broker.ToString(CultureInfo.InvariantCulture), true, StaticBroker, false),
        new("log.dirs", $"/var/lib/kafka/data-{broker}", true, StaticBroker, false),
        new("num.partitions", "1", true, Default, false),
        new("default.replication.factor", cluster.Brokers.Length.ToString(CultureInfo.InvariantCulture), true, StaticBroker, false),
        new("auto.create.topics.enable", "false", true, StaticBroker, false),
        new("log.retention.hours", "168", true, Default, false),
        new("message.max.bytes", "1048588", true, Default, false),
        new("sasl.enabled.mechanisms", "PLAIN,SCRAM-SHA-256,SCRAM-SHA-512,OAUTHBEARER", true, StaticBroker, false),
    ];

    /// <summary>Applies one IncrementalAlterConfigs operation (0 set, 1 delete, 2 append, 3 subtract) to the overrides.</summary>
    public static string? Alter(Dictionary<string, string> overrides, string name, sbyte operation, string? value)
    {
        if (!Defaults.TryGetValue(name, out var fallback)) return $"Unknown topic config name: {name}";
        var current = overrides.GetValueOrDefault(name, fallback).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var items = value?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) ?? [];
        string? next = operation switch
        {
            0 => value,
            1 => null,
            2 => string.Join(',', current.Union(items)),
            3 => string.Join(',', current.Except(items)),
            _ => "\0",
        };
        if (next == "\0") return $"Unknown config operation {operation}.";
        if (operation is 2 or 3 && !Choices.ContainsKey(name)) return $"Config {name} is not a list.";
        if (next is null)
        {
            overrides.Remove(name);
            return null;
        }
        if (Check(name, next) is { } problem) return problem;
        overrides[name] = next;
        return null;
    }
}
