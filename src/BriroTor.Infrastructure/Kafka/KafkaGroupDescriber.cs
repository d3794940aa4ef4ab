/*
 * Lists, describes and deletes consumer groups through an admin client, turning each library
 * result into a domain value and each library exception it catches into a refused result instead
 * of letting it escape. Every request carries the same timeout twice: once as the request's own
 * timeout and once as a WaitAsync bound, whose TimeoutException becomes a timed-out error.
 * Describing takes three round trips in order: the group description, its committed offsets, then
 * the log ends of the partitions involved. StateOf and At are the shared mappers, and At builds
 * the keys of both the committed and the end dictionaries so that the two line up.
 */
using Confluent.Kafka;
using Confluent.Kafka.Admin;
using Jalronor.Sdk.Domain;
using BriroTor.Application.Groups;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Groups;
using System.Collections.ObjectModel;
using System.Linq;
using ConsumerGroupState = BriroTor.Domain.Groups.ConsumerGroupState;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
///     The Kafka adapter's reading of a consumer group, mapping its descriptions, offsets and
///     ends into the domain's own vocabulary and keeping the library's refusals from crossing the
///     seam as exceptions.
/// </summary>
internal static class KafkaGroupDescriber
{
    /// <summary>
    ///     Every group the cluster holds, or the refusal: the first failed result, else the
    ///     request's own error.
    /// </summary>
    public static async Task<GroupListing> ListAsync(
        IAdminClient client, TimeSpan timeout, CancellationToken cancellationToken)
    {
        try
        {
            // WaitAsync bounds the wait even if the library's own timeout does not fire.
            // Cancellation raises an exception that none of the handlers below catch, so it
            // propagates to the caller.
            var listing = await client.ListConsumerGroupsAsync(new ListConsumerGroupsOptions
            {
                RequestTimeout = timeout
            }).WaitAsync(timeout, cancellationToken).ConfigureAwait(false);

            var groups = new List<ConsumerGroupSummary>();
            // Only the entries in Valid are mapped, and each library state goes through StateOf.
            groups.AddRange(listing.Valid.Select(group => new ConsumerGroupSummary
            {
                Id = group.GroupId,
                State = StateOf(group.State)
            }));

            return GroupListing.Listed(new ReadOnlyCollection<ConsumerGroupSummary>(groups));
        }
        catch (ListConsumerGroupsException exception)
        {
            // The per-group results are searched first, so a specific failing error is reported.
            // The exception's own error is used only when no result is marked as an error.
            return GroupListing.Refused(RequestErrors.Refusal(
                exception.Results.Errors.FirstOrDefault(error => error.IsError) ?? exception.Error));
        }
        catch (KafkaException exception)
        {
            return GroupListing.Refused(RequestErrors.Refusal(exception.Error));
        }
        catch (TimeoutException)
        {
            return GroupListing.Refused(ClusterErrors.TimedOut(string.Empty));
        }
    }

    public static async Task<GroupDescription> DescribeAsync(
        IAdminClient client, string group, TimeSpan timeout, CancellationToken cancellationToken)
    {
        try
        {
            var withDescription = await client.DescribeConsumerGroupsAsync([group],
                new DescribeConsumerGroupsOptions { RequestTimeout = timeout })
                .WaitAsync(timeout, cancellationToken).ConfigureAwait(false);

            // One group was requested, so exactly one description is expected back.
            var description = withDescription.ConsumerGroupDescriptions.Single();

            // A group-level error ends the call here, before any offsets are requested.
            if (description.Error.IsError)
            {
                return GroupDescription.Refused(RequestErrors.GroupRefusal(description.Error));
            }

            // A null partition list asks for every committed offset the group holds, not a chosen
            // subset.
            var withOffsets = await client.ListConsumerGroupOffsetsAsync(
                [new ConsumerGroupTopicPartitions(group, null)],
                new ListConsumerGroupOffsetsOptions { RequestTimeout = timeout })
                .WaitAsync(timeout, cancellationToken).ConfigureAwait(false);

            var members = description.Members.Select(MemberOf).ToList();

            // Partitions that carry an error or an Unset offset, meaning nothing was committed,
            // are dropped. As a result, committed holds only real offsets.
            var committed = withOffsets
                .SelectMany(result => result.Partitions)
                .Where(partition => !partition.Error.IsError && partition.Offset != Offset.Unset)
                .ToDictionary(partition => At(partition.TopicPartition),
                              partition => partition.Offset.Value);

            // Log ends are wanted for partitions that are either assigned to a member or carry a
            // commit. This means a partition that has a commit but no current owner is still
            // covered.
            var partitions = members.SelectMany(member => member.Assignments)
                .Union(committed.Keys).ToList();

            // This third request runs only after the description and offsets have both succeeded.
            var ends = await EndsAsync(client, partitions, timeout, cancellationToken).ConfigureAwait(false);

            return GroupDescription.Described(ConsumerGroupDetail.Of(StateOf(description.State),
                                                                     KafkaTopicDescriber.LeaderOf(description.Coordinator),
                                                                     members, committed, ends));
        }
        catch (DescribeConsumerGroupsException exception)
        {
            // The first description marked as an error supplies the reason, and the exception's
            // own error is the fallback.
            return GroupDescription.Refused(RequestErrors.GroupRefusal(
                exception.Results.ConsumerGroupDescriptions.FirstOrDefault(static description => description.Error.IsError)?.Error
                ?? exception.Error));
        }
        catch (ListConsumerGroupOffsetsException exception)
        {
            // The first failing per-group result supplies the reason, and the exception's own
            // error is the fallback.
            return GroupDescription.Refused(RequestErrors.GroupRefusal(
                exception.Results.Select(static result => result.Error).FirstOrDefault(static error => error.IsError)
                ?? exception.Error));
        }
        catch (ListOffsetsException exception)
        {
            // A failure to read log ends goes through Refusal rather than GroupRefusal, taking the
            // first failing partition's error.
            return GroupDescription.Refused(RequestErrors.Refusal(
                exception.Result.ResultInfos.Select(static info => info.TopicPartitionOffsetError.Error)
                    .FirstOrDefault(static error => error.IsError)
                ?? exception.Error));
        }
        catch (KafkaException exception)
        {
            return GroupDescription.Refused(RequestErrors.GroupRefusal(exception.Error));
        }
        catch (TimeoutException)
        {
            return GroupDescription.Refused(ClusterErrors.TimedOut(string.Empty));
        }
    }

    public static async Task<Result> DeleteAsync(
        IAdminClient client, string group, TimeSpan timeout, CancellationToken cancellationToken)
    {
        try
        {
            await client.DeleteGroupsAsync([group], new DeleteGroupsOptions { RequestTimeout = timeout })
                        .WaitAsync(timeout, cancellationToken).ConfigureAwait(false);

            return Result.Success();
        }
        catch (DeleteGroupsException exception)
        {
            return Result.Failure(RequestErrors.GroupDeletionRefusal(
                exception.Results.FirstOrDefault(static report => report.Error.IsError)?.Error ?? exception.Error));
        }
        catch (KafkaException exception)
        {
            return Result.Failure(RequestErrors.GroupDeletionRefusal(exception.Error));
        }
        catch (TimeoutException)
        {
            return Result.Failure(ClusterErrors.TimedOut(string.Empty));
        }
    }

    /// <summary>
    /// Both rebalance phases collapse into Rebalancing. Any other library state maps to Unknown.
    /// </summary>
    public static ConsumerGroupState StateOf(Confluent.Kafka.ConsumerGroupState state) => state switch
    {
        Confluent.Kafka.ConsumerGroupState.Empty => ConsumerGroupState.Empty,
        Confluent.Kafka.ConsumerGroupState.Dead => ConsumerGroupState.Dead,
        Confluent.Kafka.ConsumerGroupState.PreparingRebalance => ConsumerGroupState.Rebalancing,
        Confluent.Kafka.ConsumerGroupState.CompletingRebalance => ConsumerGroupState.Rebalancing,
        Confluent.Kafka.ConsumerGroupState.Stable => ConsumerGroupState.Stable,
        _ => ConsumerGroupState.Unknown
    };

    private static GroupMember MemberOf(MemberDescription member)
    {
        var assignments = new List<GroupPartition>();
        // A member with no assignment gets an empty list rather than null.
        assignments.AddRange((member.Assignment?.TopicPartitions ?? []).Select(At));

        return new GroupMember
        {
            MemberId = member.ConsumerId ?? string.Empty,
            ClientId = member.ClientId ?? string.Empty,
            Host = member.Host ?? string.Empty,
            Assignments = new ReadOnlyCollection<GroupPartition>(assignments)
        };
    }

    /// <summary>
    /// The library's partition is unwrapped to its number. Because this one mapper builds every
    /// key, lookups across committed and ends match.
    /// </summary>
    private static GroupPartition At(TopicPartition partition) =>
        new() { Topic = partition.Topic, Partition = partition.Partition.Value };

    /// <summary>
    ///     Each given partition's log end, asked for only the partitions the group touches.
    /// </summary>
    private static async Task<Dictionary<GroupPartition, long>> EndsAsync(
        IAdminClient client, IReadOnlyList<GroupPartition> partitions,
        TimeSpan timeout, CancellationToken cancellationToken)
    {
        // A group with no assigned or committed partitions skips the request entirely and has no
        // ends.
        if (partitions.Count == 0)
        {
            return [];
        }

        var specifications = partitions.Select(partition => new TopicPartitionOffsetSpec
        {
            TopicPartition = new TopicPartition(partition.Topic, partition.Partition),
            OffsetSpec = OffsetSpec.Latest()
        });

        var offsets = await client.ListOffsetsAsync(specifications,
            new ListOffsetsOptions { RequestTimeout = timeout })
            .WaitAsync(timeout, cancellationToken).ConfigureAwait(false);

        // Offset.Value is the raw end offset, keyed through At just as the committed offsets are.
        return offsets.ResultInfos.ToDictionary(
            info => At(info.TopicPartitionOffsetError.TopicPartition),
            static info => info.TopicPartitionOffsetError.Offset.Value);
    }
}
