/*
 * Converts domain results into the contract views used when describing a topic: error codes into
 * refusal reasons, partition states into rows and config entries into entries. Each conversion is
 * a static function that depends only on its argument.
 */
using Jalronor.Sdk.Domain;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>Reads a domain error code as a reason the view renders, a partition seen as its row, and a config entry as its view.</summary>
internal static class DescriptionTranslation
{
    /// <summary>
    /// Only these three exact codes get specific reasons, and any other code becomes Failed. In
    /// every case the error's Message is passed through as Detail.
    /// </summary>
    public static TopicDescriptionRefusal Refusal(Error error) => new()
    {
        Reason = error.Code switch
        {
            "garvotec.topics.gone" => TopicDescriptionRefusalReason.TopicGone,
            "garvotec.clusters.denied" => TopicDescriptionRefusalReason.Denied,
            "garvotec.clusters.timed_out" => TopicDescriptionRefusalReason.TimedOut,
            _ => TopicDescriptionRefusalReason.Failed,
        },
        Detail = error.Message,
    };

    /// <summary>
    /// Fields are copied one for one, and Messages takes the approximate count. SizeShown is set
    /// only when Size has a value, and a null Sizes becomes an empty ReplicaSizes list rather than
    /// null.
    /// </summary>
    public static PartitionView Viewed(PartitionState partition) => new()
    {
        Number = partition.Number,
        Leader = partition.Leader,
        Replicas = partition.Replicas,
        InSync = partition.InSync,
        StartOffset = partition.StartOffset,
        EndOffset = partition.EndOffset,
        Messages = partition.ApproximateMessages,
        IsUnderReplicated = partition.IsUnderReplicated,
        IsLeaderless = partition.IsLeaderless,
        IsLeaderPreferred = partition.IsLeaderPreferred,
        Size = partition.Size,
        SizeShown = partition.Size is { } size ? SizeTranslation.Shown(size) : null,
        ReplicaSizes = [.. (partition.Sizes ?? []).Select(SizeTranslation.Viewed)],
    };

    /// <summary>
    /// Origins other than Topic and Broker are shown as Default.
    /// </summary>
    public static ConfigEntryView Viewed(TopicConfigEntry entry) => new()
    {
        Name = entry.Name,
        Value = entry.Value,
        Origin = entry.Origin switch
        {
            ConfigOrigin.Topic => ConfigEntryOrigin.Topic,
            ConfigOrigin.Broker => ConfigEntryOrigin.Broker,
            _ => ConfigEntryOrigin.Default,
        },
        IsHidden = entry.IsHidden,
        IsReadOnly = entry.IsReadOnly,
    };
}
