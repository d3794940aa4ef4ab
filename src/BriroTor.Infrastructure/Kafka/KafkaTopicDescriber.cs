/*
 * Queries a Kafka cluster through an admin client for one topic's partition layout and
 * configuration, and turns every answer or client failure into a PartitionListing or ConfigListing
 * instead of letting it escape. DescribePartitionsAsync first describes the topic, then sends two
 * offset listings, earliest and latest, over all its partitions, and joins them to the description
 * by partition number. DescribeLeadersAsync makes the same description request without the offset
 * listings, so its offsets stay zero. DescribeConfigAsync maps each configuration entry through
 * EntryOf and OriginOf, sorting values into topic, broker or default origin. Each request sets the
 * timeout both as the client's request timeout and as a WaitAsync bound, so a call that never
 * completes still ends in a TimeoutException.
 */
using Confluent.Kafka;
using Confluent.Kafka.Admin;
using BriroTor.Application.Topics;
using BriroTor.Domain.Topics;
using System.Linq;
using ClusterErrors = BriroTor.Domain.Clusters.ClusterErrors;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// Describes a topic's partitions, including the start and end offsets.
/// </summary>
internal static class KafkaTopicDescriber
{
    /// <summary>
    /// Describes the partitions of <paramref name="topic" />, counting the offsets at each end.
    /// </summary>
    public static async Task<PartitionListing> DescribePartitionsAsync(
        IAdminClient client,
        TopicName topic,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        try
        {
            var result = await client
                .DescribeTopicsAsync(
                    TopicCollection.OfTopicNames([topic.Value]),
                    new DescribeTopicsOptions { RequestTimeout = timeout })
                .WaitAsync(timeout, cancellationToken)
                .ConfigureAwait(false);

            // Only one topic name was asked for, so exactly one description is expected; Single
            // throws if that does not hold.
            var description = result.TopicDescriptions.Single();
            if (description.Error.IsError)
            {
                return PartitionListing.Refused(RequestErrors.DescriptionRefusal(description.Error));
            }

            var partitions = description.Partitions;
            // A topic with no partitions returns an empty listing here, so no offset request is
            // sent with an empty partition list.
            if (partitions.Count == 0)
            {
                return PartitionListing.Described([]);
            }

            // The same list of partitions feeds both offset requests, which keeps the starts and
            // ends keyed alike.
            var asked = partitions.Select(partition => new TopicPartition(topic.Value, partition.Partition)).ToList();
            // The two listings run one after the other; if either throws ListOffsetsException, the
            // whole listing is refused below and the description is dropped.
            var starts = await OffsetsAsync(client, asked, OffsetSpec.Earliest(), timeout, cancellationToken).ConfigureAwait(false);
            var ends = await OffsetsAsync(client, asked, OffsetSpec.Latest(), timeout, cancellationToken).ConfigureAwait(false);

            var states = new List<PartitionState>();
            // LeaderOf turns a missing leader or a negative node id into null. A partition missing
            // from an offsets answer gets 0 from GetValueOrDefault. For example, earliest 100 and
            // latest 250 for partition 3 give StartOffset 100 and EndOffset 250.
            states.AddRange(partitions.Select(partition => new PartitionState
            {
                Number = partition.Partition,
                Leader = LeaderOf(partition.Leader),
                Replicas = [.. partition.Replicas.Select(node => node.Id)],
                InSync = [.. partition.ISR.Select(node => node.Id)],
                StartOffset = starts.GetValueOrDefault(partition.Partition),
                EndOffset = ends.GetValueOrDefault(partition.Partition),
            }));

            return PartitionListing.Described(states);
        }
        catch (DescribeTopicsException exc)
        {
            // The exception carries per-topic results; the first topic that failed gives the more
            // specific error, and the exception's own error is used when none did.
            var errors = exc.Results.TopicDescriptions.FirstOrDefault(description => description.Error.IsError)?.Error ?? exc.Error;
            return PartitionListing.Refused(RequestErrors.DescriptionRefusal(errors));
        }
        catch (ListOffsetsException exc)
        {
            // The first failing partition's error is preferred, the same way; otherwise the
            // exception's own error is reported.
            var errors = exc.Result.ResultInfos.Select(info => info.TopicPartitionOffsetError.Error).FirstOrDefault(error => error.IsError) ?? exc.Error;
            return PartitionListing.Refused(RequestErrors.DescriptionRefusal(errors));
        }
        catch (KafkaException exc)
        {
            // Any other client failure, including one raised before per-resource results exist, is
            // refused with the exception's own error. This catch must follow the more specific
            // ones above.
            return PartitionListing.Refused(RequestErrors.DescriptionRefusal(exc.Error));
        }
        catch (TimeoutException)
        {
            // WaitAsync throws this when its bound passes first, and it becomes the cluster's
            // timed-out error. A cancelled token is not caught here and reaches the caller.
            return PartitionListing.Refused(ClusterErrors.TimedOut(string.Empty));
        }
    }

    /// <summary>
    /// Describes who leads each partition of <paramref name="topic" />, without counting the offsets.
    /// </summary>
    public static async Task<PartitionListing> DescribeLeadersAsync(
        IAdminClient client,
        TopicName topic,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        try
        {
            var result = await client
                .DescribeTopicsAsync(
                    TopicCollection.OfTopicNames([topic.Value]),
                    new DescribeTopicsOptions { RequestTimeout = timeout })
                .WaitAsync(timeout, cancellationToken)
                .ConfigureAwait(false);

            var description = result.TopicDescriptions.Single();
            if (description.Error.IsError)
            {
                // Same check as in DescribePartitionsAsync: a per-topic error inside a successful
                // reply is a refusal, not an empty listing.
                return PartitionListing.Refused(RequestErrors.DescriptionRefusal(description.Error));
            }

            var states = new List<PartitionState>();
            // No offset request is made, so StartOffset and EndOffset are left at 0 and mean
            // nothing here. A topic without partitions gives an empty listing.
            states.AddRange(description.Partitions.Select(partition => new PartitionState
            {
                Number = partition.Partition,
                Leader = LeaderOf(partition.Leader),
                Replicas = [.. partition.Replicas.Select(node => node.Id)],
                InSync = [.. partition.ISR.Select(node => node.Id)],
                StartOffset = 0,
                EndOffset = 0,
            }));

            return PartitionListing.Described(states);
        }
        catch (DescribeTopicsException exc)
        {
            var errors = exc.Results.TopicDescriptions.FirstOrDefault(description => description.Error.IsError)?.Error ?? exc.Error;
            return PartitionListing.Refused(RequestErrors.DescriptionRefusal(errors));
        }
        catch (KafkaException exc)
        {
            return PartitionListing.Refused(RequestErrors.DescriptionRefusal(exc.Error));
        }
        catch (TimeoutException)
        {
            return PartitionListing.Refused(ClusterErrors.TimedOut(string.Empty));
        }
    }

    /// <summary>
    /// Describes the configuration of <paramref name="topic" />.
    /// </summary>
    public static async Task<ConfigListing> DescribeConfigAsync(
        IAdminClient client,
        TopicName topic,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        try
        {
            var results = await client
                .DescribeConfigsAsync(
                    [new ConfigResource { Type = ResourceType.Topic, Name = topic.Value }],
                    new DescribeConfigsOptions { RequestTimeout = timeout })
                .WaitAsync(timeout, cancellationToken)
                .ConfigureAwait(false);

            var entries = new List<TopicConfigEntry>();
            // One resource was asked for, so Single expects one result, and each of its entries is
            // mapped through EntryOf.
            entries.AddRange(results.Single().Entries.Values.Select(EntryOf));

            return ConfigListing.Described(entries);
        }
        catch (DescribeConfigsException exc)
        {
            // Per-resource errors are preferred over the exception's own error, as for topic
            // descriptions.
            var errors = exc.Results.Select(result => result.Error).FirstOrDefault(error => error.IsError) ?? exc.Error;
            return ConfigListing.Refused(RequestErrors.DescriptionRefusal(errors));
        }
        catch (KafkaException exc)
        {
            return ConfigListing.Refused(RequestErrors.DescriptionRefusal(exc.Error));
        }
        catch (TimeoutException)
        {
            return ConfigListing.Refused(ClusterErrors.TimedOut(string.Empty));
        }
    }

    /// <summary>
    /// Maps one configuration entry.
    /// </summary>
    public static TopicConfigEntry EntryOf(ConfigEntryResult entry) =>
        TopicConfigEntry.Of(entry.Name, entry.Value, entry.IsSensitive, OriginOf(entry.Source), entry.IsReadOnly);

    /// <summary>
    /// The leader of a partition, or null while it has none.
    /// </summary>
    public static int? LeaderOf(Node? leader) => leader?.Id >= 0 ? leader.Id : null;

    /// <summary>
    /// Where one configured value came from.
    /// </summary>
    private static ConfigOrigin OriginOf(ConfigSource source) => source switch
    {
        ConfigSource.DynamicTopicConfig => ConfigOrigin.Topic,
        ConfigSource.DynamicBrokerConfig or ConfigSource.DynamicDefaultBrokerConfig or ConfigSource.StaticBrokerConfig => ConfigOrigin.Broker,
        _ => ConfigOrigin.Default,
    };

    /// <summary>
    /// The offset of each partition, by an earliest-offsets or a latest-offsets listing.
    /// </summary>
    private static async Task<Dictionary<int, long>> OffsetsAsync(
        IAdminClient client,
        IReadOnlyList<TopicPartition> partitions,
        OffsetSpec spec,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        // One request covers every partition, all with the same spec, so one call yields either
        // all earliest or all latest offsets.
        var offsets = await client
            .ListOffsetsAsync(
                partitions.Select(partition => new TopicPartitionOffsetSpec
                {
                    TopicPartition = partition,
                    OffsetSpec = spec,
                }),
                new ListOffsetsOptions { RequestTimeout = timeout })
            .WaitAsync(timeout, cancellationToken)
            .ConfigureAwait(false);

        // Keyed by partition number, so partitions 0 and 1 at offsets 0 and 42 give {0: 0, 1: 42}.
        // A partition number returned twice would make ToDictionary throw.
        return offsets.ResultInfos.ToDictionary(
            info => info.TopicPartitionOffsetError.Partition.Value,
            info => info.TopicPartitionOffsetError.Offset.Value);
    }
}
