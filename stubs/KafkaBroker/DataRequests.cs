// Stands in for a Kafka broker: Produce, Fetch, ListOffsets and DeleteRecords, answered by each partition's leader.
namespace KafkaBroker;

/// <summary>The requests that write and read the partitions' logs.</summary>
internal static class DataRequests
{
    public static void Register(Dictionary<ApiKey, Handler> handlers)
    {
        handlers[ApiKey.Produce] = r => Task.FromResult(Produce(r));
        handlers[ApiKey.Fetch] = FetchAsync;
        handlers[ApiKey.ListOffsets] = r => Task.FromResult<byte[]?>(ListOffsets(r));
        handlers[ApiKey.DeleteRecords] = r => Task.FromResult<byte[]?>(DeleteRecords(r));
    }

    /// <summary>The partition when this broker leads it, else the error to answer.</summary>
    private static (Partition? Partition, short Error) Led(Request r, string topic, int index) =>
        r.Cluster.Find(topic, index) is not { } p ? (null, Errors.UnknownTopicOrPartition)
        : p.Leader != r.BrokerId ? (null, Errors.NotLeaderOrFollower) : (p, Errors.None);

    private static byte[]? Produce(Request r)
    {
        var b = r.Body;
        // The transactional id and, below, the timeout are skipped. With acks of -1 the answer
        // comes as soon as the leader appends, without waiting for the replicas as Kafka does.
        b.NullableString();
        var acks = b.Int16();
        b.Int32();
        var topics = b.Array(t => (Name: t.String(), Partitions: t.Array(p => (Index: p.Int32(), Records: p.NullableBytes() ?? []))));
        var w = r.Answer();
        lock (r.Cluster.Gate)
        {
            r.Cluster.Settle();
            w.Array(topics, (w, t) => w.String(t.Name).Array(t.Partitions, (w, p) =>
            {
                var (partition, error) = Led(r, t.Name, p.Index);
                var (appended, offset) = partition?.Log.Append(p.Records) ?? (error, -1);
                w.Int32(p.Index).Int16(appended).Int64(offset).Int64(-1);
                if (r.Version >= 5) w.Int64(partition?.Log.StartOffset ?? -1);
                if (r.Version >= 8) w.Count(0).String(null);
            }));
        }
        w.Int32(0);
        return acks == 0 ? null : w.ToArray();
    }

    private static async Task<byte[]?> FetchAsync(Request r)
    {
        var b = r.Body;
        b.Int32();
        var maxWait = b.Int32();
        var minBytes = b.Int32();
        var maxBytes = b.Int32();
        // The isolation level is read and ignored, so read_committed sees the same records as
        // read_uncommitted. No fetch sessions are kept either, and the session id answered is 0.
        b.Int8();
        if (r.Version >= 7) { b.Int32(); b.Int32(); }
        var topics = b.Array(t => (Name: t.String(), Partitions: t.Array(p =>
        {
            var index = p.Int32();
            if (r.Version >= 9) p.Int32();
            var offset = p.Int64();
            if (r.Version >= 5) p.Int64();
            return (Index: index, Offset: offset, MaxBytes: p.Int32());
        })));

        var deadline = DateTime.UtcNow.AddMilliseconds(maxWait);
        while (true)
        {
            var (answer, bytes, failed) = Fetch(r, topics, maxBytes);
            if (bytes >= Math.Max(1, minBytes) || failed || DateTime.UtcNow >= deadline) return answer;
            await Task.Delay(10).ConfigureAwait(false);
        }
    }

    private static (byte[] Answer, int Bytes, bool Failed) Fetch(Request r, List<(string Name, List<(int Index, long Offset, int MaxBytes)> Partitions)> topics, int maxBytes)
    {
        var w = r.Answer().Int32(0);
        if (r.Version >= 7) w.Int16(Errors.None).Int32(0);
        var total = 0;
        var failed = false;
        lock (r.Cluster.Gate)
        {
            r.Cluster.Settle();
            w.Array(topics, (w, t) => w.String(t.Name).Array(t.Partitions, (w, p) =>
            {
                var (partition, error) = Led(r, t.Name, p.Index);
                var log = partition?.Log;
                if (log is not null && (p.Offset < log.StartOffset || p.Offset > log.EndOffset)) error = Errors.OffsetOutOfRange;
                var records = error == Errors.None ? log!.Read(p.Offset, Math.Min(p.MaxBytes, Math.Max(1, maxBytes - total))) : [];
                total += records.Length;
                failed |= error != Errors.None;
                // High watermark and last stable offset both report the log end offset. In Kafka
                // they can trail it.
                w.Int32(p.Index).Int16(error).Int64(log?.EndOffset ?? -1).Int64(log?.EndOffset ?? -1);
                if (r.Version >= 5) w.Int64(log?.StartOffset ?? -1);
                w.Count(0);
                if (r.Version >= 11) w.Int32(-1);
                w.Bytes(records);
            }));
        }
        return (w.ToArray(), total, failed);
    }

    private static byte[] ListOffsets(Request r)
    {
        var b = r.Body;
        b.Int32();
        if (r.Version >= 2) b.Int8();
        var topics = b.Array(t => (Name: t.String(), Partitions: t.Array(p =>
        {
            var index = p.Int32();
            if (r.Version >= 4) p.Int32();
            return (Index: index, Timestamp: p.Int64());
        })));
        var w = r.Answer();
        if (r.Version >= 2) w.Int32(0);
        lock (r.Cluster.Gate)
        {
            r.Cluster.Settle();
            w.Array(topics, (w, t) => w.String(t.Name).Array(t.Partitions, (w, p) =>
            {
                var (partition, error) = Led(r, t.Name, p.Index);
                var log = partition?.Log;
                var (offset, timestamp) = log is null ? (-1L, -1L) : p.Timestamp switch
                {
                    -1 => (log.EndOffset, -1L),
                    -2 => (log.StartOffset, -1L),
                    _ => log.OffsetForTime(p.Timestamp),
                };
                w.Int32(p.Index).Int16(error).Int64(timestamp).Int64(offset);
                if (r.Version >= 4) w.Int32(-1);
            }));
        }
        return w.ToArray();
    }

    private static byte[] DeleteRecords(Request r)
    {
        var topics = r.Body.Array(t => (Name: t.String(), Partitions: t.Array(p => (Index: p.Int32(), Offset: p.Int64()))));
        var w = r.Answer().Int32(0);
        lock (r.Cluster.Gate)
        {
            r.Cluster.Settle();
            w.Array(topics, (w, t) => w.String(t.Name).Array(t.Partitions, (w, p) =>
            {
                var (partition, error) = Led(r, t.Name, p.Index);
                var log = partition?.Log;
                var offset = p.Offset == -1 ? log?.EndOffset ?? -1 : p.Offset;
                if (log is not null && (offset < 0 || offset > log.EndOffset)) error = Errors.OffsetOutOfRange;
                if (error == Errors.None) log!.DeleteBefore(offset);
                w.Int32(p.Index).Int64(error == Errors.None ? log!.StartOffset : -1).Int16(error);
            }));
        }
        return w.ToArray();
    }
}
