// Stands in for a Kafka broker: one partition's log, the record batches as clients sent them, given offsets on append.
using System.Buffers.Binary;
using System.Numerics;

namespace KafkaBroker;

/// <summary>A stored record batch (magic 2) and the offsets and the newest timestamp it holds.</summary>
internal sealed record StoredBatch(long BaseOffset, long LastOffset, long MaxTimestamp, byte[] Bytes);

/// <summary>
/// The log of one partition. A batch keeps its bytes; only its baseOffset is rewritten, which the CRC-32C (taken
/// from the attributes onward) does not cover.
/// </summary>
internal sealed class PartitionLog
{
    private const int BatchHeader = 61;
    private readonly List<StoredBatch> _batches = [];

    public long StartOffset { get; private set; }

    public long EndOffset { get; private set; }

    /// <summary>The bytes the kept batches take.</summary>
    public long Size => _batches.Sum(b => (long)b.Bytes.Length);

    /// <summary>Appends every batch of a produce request; the offset of the first, or an error code.</summary>
    public (short Error, long BaseOffset) Append(byte[] records)
    {
        var parsed = new List<byte[]>();
        for (var position = 0; position < records.Length;)
        {
            if (records.Length - position < BatchHeader) return (Errors.CorruptMessage, -1);
            var length = BinaryPrimitives.ReadInt32BigEndian(records.AsSpan(position + 8)) + 12;
            if (length < BatchHeader || position + length > records.Length || records[position + 16] != 2)
                return (Errors.CorruptMessage, -1);
            var batch = records.AsSpan(position, length).ToArray();
            if (BinaryPrimitives.ReadUInt32BigEndian(batch.AsSpan(17)) != Crc32C(batch.AsSpan(21)))
                return (Errors.CorruptMessage, -1);
            parsed.Add(batch);
            position += length;
        }

        var first = EndOffset;
        foreach (var batch in parsed)
        {
            var lastDelta = BinaryPrimitives.ReadInt32BigEndian(batch.AsSpan(23));
            BinaryPrimitives.WriteInt64BigEndian(batch, EndOffset);
            var maxTimestamp = BinaryPrimitives.ReadInt64BigEndian(batch.AsSpan(35));
            _batches.Add(new StoredBatch(EndOffset, EndOffset + lastDelta, maxTimestamp, batch));
            EndOffset += lastDelta + 1;
        }
        return (Errors.None, first);
    }

    /// <summary>The batches from the one holding <paramref name="offset"/>, at least one, as many as fit in <paramref name="maxBytes"/>.</summary>
    public byte[] Read(long offset, int maxBytes)
    {
        using var bytes = new MemoryStream();
        foreach (var batch in _batches.Where(b => b.LastOffset >= offset))
        {
            if (bytes.Length > 0 && bytes.Length + batch.Bytes.Length > maxBytes) break;
            bytes.Write(batch.Bytes);
        }
        return bytes.ToArray();
    }

    /// <summary>The first record with a timestamp at or after <paramref name="timestamp"/>: its offset and timestamp, -1 if none.</summary>
    public (long Offset, long Timestamp) OffsetForTime(long timestamp)
    {
        foreach (var batch in _batches.Where(b => b.MaxTimestamp >= timestamp))
        {
            var span = batch.Bytes.AsSpan();
            var attributes = BinaryPrimitives.ReadInt16BigEndian(span[21..]);
            // Compressed or log-append-time batches are answered by their first offset.
            if ((attributes & 0x0f) != 0) return (Math.Max(batch.BaseOffset, StartOffset), batch.MaxTimestamp);
            var baseTimestamp = BinaryPrimitives.ReadInt64BigEndian(span[27..]);
            var count = BinaryPrimitives.ReadInt32BigEndian(span[57..]);
            var position = BatchHeader;
            for (var i = 0; i < count; i++)
            {
                var length = (int)Varlong(span, ref position);
                var next = position + length;
                position++; // attributes
                var time = baseTimestamp + Varlong(span, ref position);
                var offset = batch.BaseOffset + Varlong(span, ref position);
                if (time >= timestamp && offset >= StartOffset) return (offset, time);
                position = next;
            }
        }
        return (-1, -1);
    }

    /// <summary>Moves the log start up to <paramref name="offset"/>, dropping the batches wholly before it.</summary>
    public void DeleteBefore(long offset)
    {
        StartOffset = Math.Max(StartOffset, offset);
        _batches.RemoveAll(b => b.LastOffset < StartOffset);
    }

    private static long Varlong(ReadOnlySpan<byte> span, ref int position)
    {
        ulong raw = 0;
        for (var shift = 0; ; shift += 7)
        {
            var b = span[position++];
            raw |= (ulong)(b & 0x7f) << shift;
            if ((b & 0x80) == 0) break;
        }
        return (long)(raw >> 1) ^ -(long)(raw & 1);
    }

    private static uint Crc32C(ReadOnlySpan<byte> data)
    {
        var crc = uint.MaxValue;
        foreach (var b in data) crc = BitOperations.Crc32C(crc, b);
        return ~crc;
    }
}
