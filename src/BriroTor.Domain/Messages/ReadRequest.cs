using BriroTor.Domain.Topics;
using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Messages;

/// <summary>
/// A request for one page of messages from a topic, and how that page is laid out.
/// </summary>
public sealed record ReadRequest
{
    public static IReadOnlyList<int> Limits { get; } = [100, 500, 1000, 5000];
    public const int DefaultLimit = 100;

    public required TopicName Topic { get; init; }

    /// <summary>
    /// The one partition read, or <c>null</c> for every partition of the topic.
    /// </summary>
    public int? Partition { get; init; }

    public required ReadStart Start { get; init; }

    private readonly int _limit = DefaultLimit;
    public int Limit
    {
        get => _limit;
        init
        {
            // Only the listed sizes are accepted; any other value throws.
            if (!Limits.Contains(value))
            {
                throw new ArgumentOutOfRangeException(
                    nameof(value),
                    value,
                    $"A reading is limited to {string.Join(", ", Limits)} messages.");
            }

            _limit = value;
        }
    }

    /// <summary>
    /// The span one partition covers for this page, given its floor and end.
    /// </summary>
    /// <param name="found">
    /// Timestamp positioning only: what the probe found, for the partition that
    /// anchors this page.
    /// </param>
    public PartitionSpan? SpanOf(int partition, long floor, long end, long? found = null)
    {
        long from;
        long to;

        switch (Start.Kind)
        {
            case ReadStartKind.Latest:
                // The newest Limit offsets, cut at the floor: end 1000 and Limit 100 give 900 to
                // 1000; a floor of 950 gives 950 to 1000.
                from = Math.Max(floor, end - Limit);
                to = end;
                break;

            case ReadStartKind.Earliest:
                from = floor;
                to = end;
                break;

            case ReadStartKind.Offset:
                // An offset past the end clamps to it, leaving no span.
                from = Math.Clamp(Start.Offset!.Value, floor, end);
                to = end;
                break;

            case ReadStartKind.Timestamp:
                // Nothing found means nothing at or after the timestamp: the span is empty.
                from = found is long at ? Math.Clamp(at, floor, end) : end;
                to = end;
                break;

            default:
                // Continuing from a previous page. Forward reads from where that page
                // stopped up to the end remembered for the partition. Backward reads the
                // oldest run still left over, or else the `limit` messages below the anchor.
                if (!Start.Offsets.TryGetValue(partition, out var anchor))
                {
                    return null;
                }

                if (Start.Backward)
                {
                    // Anchor 500, Limit 100 and floor 450 give 450 to 500 when no run is left.
                    var rests = RestsOf(partition, floor);
                    (from, to) = rests is [var run, ..]
                        ? (Math.Max(run.From, floor), Math.Min(run.To, end))
                        : (Math.Max(floor, anchor - Limit), Math.Min(anchor, end));
                }
                else
                {
                    from = Math.Max(anchor, floor);
                    // Ends must hold every partition found in Offsets; the indexer throws
                    // otherwise.
                    to = Math.Min(Start.Ends[partition], end);
                }
                break;
        }

        // From at or above To yields no span, so every span holds an offset.
        return from >= to ? null : new PartitionSpan
        {
            Partition = partition,
            From = from,
            To = to,
            Floor = floor,
            Reached = from,
        };
    }

    /// <summary>
    /// Order what was read into the page the request described, and work out where
    /// each partition left off so the next step can pick up from there.
    /// </summary>
    public MessagesRead Arrange(
        IReadOnlyCollection<Message> gathered,
        IReadOnlyCollection<PartitionSpan> spans)
    {
        ArgumentNullException.ThrowIfNull(gathered);
        ArgumentNullException.ThrowIfNull(spans);

        var ascending = Comparer<Message>.Create((left, right) => CompareByTimeThenPosition(left, right));
        var comparer = Start.Backward ? Comparer<Message>.Create((left, right) => ascending.Compare(right, left)) : ascending;

        // Each partition's own messages in offset order, reversed when reading backward.
        var lanes = gathered
            .GroupBy(message => message.Partition)
            .ToDictionary(
                lane => lane.Key,
                lane => new Queue<Message>(Start.Backward
                    ? lane.OrderByDescending(message => message.Offset)
                    : lane.OrderBy(message => message.Offset)));

        // The merge: the partition whose next message is earliest, repeated up to the
        // limit.
        var frontier = new PriorityQueue<Message, Message>(comparer);
        foreach (var lane in lanes.Values)
        {
            // Each lane comes from at least one gathered message, so this Dequeue cannot run
            // empty.
            var message = lane.Dequeue();
            frontier.Enqueue(message, message);
        }

        var page = new List<Message>();
        while (page.Count < Limit && frontier.TryDequeue(out _, out var message))
        {
            page.Add(message);
            if (lanes[message.Partition].TryDequeue(out var next))
            {
                frontier.Enqueue(next, next);
            }
        }

        // Lanes are taken in offset order, and timestamps need not rise with offset, so the merged
        // page is sorted again by time.
        page.Sort(comparer);

        // What is left at the head of each partition is the first message the page
        // did not show.
        var unshown = frontier.UnorderedItems
            .ToDictionary(head => head.Element.Partition, head => head.Element.Offset);

        return new MessagesRead
        {
            Messages = page,
            LimitReached = gathered.Count >= Limit,
            Next = NextOf(spans, unshown),
        };
    }

    /// <summary>
    /// The request for the page after this one, or <c>null</c> when no partition
    /// has anything left to read.
    /// </summary>
    private ReadStart? NextOf(
        IReadOnlyCollection<PartitionSpan> spans,
        IReadOnlyDictionary<int, long> unshown)
    {
        var reached = new Dictionary<int, long>();
        var rests = new Dictionary<int, IReadOnlyList<OffsetRun>>();

        foreach (var span in spans)
        {
            var met = unshown.TryGetValue(span.Partition, out var last);

            if (Start.Backward)
            {
                // While runs are left over, the anchor stays and the run just read gives
                // way to what of it was not shown. Otherwise the next page ends just above
                // the first message not shown, or where this span began. What the fetch did
                // not reach is kept as a run of its own.
                var runs = RestsOf(span.Partition, span.Floor);
                var after = new List<OffsetRun>();
                long below;

                if (runs.Count > 0)
                {
                    below = Start.Offsets[span.Partition];
                    after.AddRange(runs.Skip(1));
                    if (met)
                    {
                        // Reading backward, the head is the highest offset not shown: a span 200
                        // to 300 showing 250 to 299 leaves the run 200 to 250.
                        after.Add(new OffsetRun { From = span.From, To = last + 1 });
                    }
                }
                else
                {
                    // Likewise, with head 249 the next page ends at 250.
                    below = met ? last + 1 : span.From;
                }

                if (span.Reached < span.To)
                {
                    after.Add(new OffsetRun { From = span.Reached, To = span.To });
                }

                // The partition carries on only while something above its floor lies below the new
                // anchor or a run remains.
                if (below > span.Floor || after.Count > 0)
                {
                    reached[span.Partition] = below;
                    rests[span.Partition] = after;
                }
            }
            else
            {
                // The first message not shown, or where the fetch reached when none is
                // left over.
                var forward = met ? last : span.Reached;
                if (forward < span.To)
                {
                    reached[span.Partition] = forward;
                }
            }
        }

        return reached.Count == 0
            ? null
            : ReadStart.Continue(
                Start.Page + 1,
                Start.Backward,
                reached,
                Start.Kind == ReadStartKind.Continue ? Start.Ends : spans.ToDictionary(span => span.Partition, span => span.To),
                rests);
    }

    /// <summary>The remembered runs of a partition that still reach above its floor.</summary>
    private List<OffsetRun> RestsOf(int partition, long floor)
    {
        // Runs wholly below the floor are no longer there to be read.
        return Start.Rests.TryGetValue(partition, out var runs)
            ? runs.Where(run => run.To > floor).ToList()
            : [];
    }

    private static int CompareByTimeThenPosition(Message left, Message right)
    {
        // A message without a timestamp counts as the oldest.
        var order = Key(left).CompareTo(Key(right));
        if (order != 0)
        {
            return order;
        }

        // Equal timestamps are kept apart by partition, then by offset.
        var partition = left.Partition.CompareTo(right.Partition);
        // This makes the order total, so the merge and the final sort agree on one page even when
        // timestamps tie.
        return partition == 0 ? left.Offset.CompareTo(right.Offset) : partition;

        static DateTimeOffset Key(Message message) => message.Timestamp ?? DateTimeOffset.MinValue;
    }
}
