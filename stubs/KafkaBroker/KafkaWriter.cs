// Stands in for a Kafka broker: writes the fields of an answer, classic or flexible (compact) by the version.
using System.Buffers.Binary;
using System.Text;

namespace KafkaBroker;

/// <summary>Writes an answer body; strings, bytes and arrays in the compact form where the version is flexible.</summary>
internal sealed class KafkaWriter(bool flexible)
{
    private readonly MemoryStream _buffer = new();

    public bool Flexible { get; set; } = flexible;

    public KafkaWriter Int8(sbyte value) { _buffer.WriteByte((byte)value); return this; }

    public KafkaWriter Bool(bool value) => Int8(value ? (sbyte)1 : (sbyte)0);

    public KafkaWriter Int16(short value) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteInt16BigEndian(s, value); _buffer.Write(s); return this; }

    public KafkaWriter Int32(int value) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteInt32BigEndian(s, value); _buffer.Write(s); return this; }

    public KafkaWriter Int64(long value) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteInt64BigEndian(s, value); _buffer.Write(s); return this; }

    public KafkaWriter UVarint(uint value)
    {
        while (value >= 0x80)
        {
            _buffer.WriteByte((byte)(value | 0x80));
            value >>= 7;
        }
        _buffer.WriteByte((byte)value);
        return this;
    }

    public KafkaWriter String(string? value)
    {
        if (value is null) return Flexible ? UVarint(0) : Int16(-1);
        var bytes = Encoding.UTF8.GetBytes(value);
        if (Flexible) UVarint((uint)bytes.Length + 1); else Int16((short)bytes.Length);
        _buffer.Write(bytes);
        return this;
    }

    public KafkaWriter Bytes(ReadOnlySpan<byte> value, bool isNull = false)
    {
        if (isNull) return Flexible ? UVarint(0) : Int32(-1);
        if (Flexible) UVarint((uint)value.Length + 1); else Int32(value.Length);
        _buffer.Write(value);
        return this;
    }

    /// <summary>Writes an item count, -1 for a null array.</summary>
    public KafkaWriter Count(int count) => Flexible ? UVarint((uint)(count + 1)) : Int32(count);

    /// <summary>Writes an array, each item by <paramref name="item"/>; a flexible item ends with its empty tags if <paramref name="tagged"/>.</summary>
    public KafkaWriter Array<T>(IReadOnlyCollection<T>? items, Action<KafkaWriter, T> item, bool tagged = true)
    {
        if (items is null) return Count(-1);
        Count(items.Count);
        foreach (var each in items)
        {
            item(this, each);
            if (tagged) Tags();
        }
        return this;
    }

    public KafkaWriter Int32s(IReadOnlyCollection<int>? values) => Array(values, (w, v) => w.Int32(v), tagged: false);

    public KafkaWriter Strings(IReadOnlyCollection<string> values) => Array(values, (w, v) => w.String(v), tagged: false);

    /// <summary>An empty tagged-field section (flexible versions only).</summary>
    public KafkaWriter Tags() => Flexible ? UVarint(0) : this;

    public KafkaWriter Raw(ReadOnlySpan<byte> bytes) { _buffer.Write(bytes); return this; }

    public byte[] ToArray() => _buffer.ToArray();
}
