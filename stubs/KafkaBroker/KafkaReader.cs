// Stands in for a Kafka broker: reads the fields of a request, classic or flexible (compact) by the version.
using System.Buffers.Binary;
using System.Text;

namespace KafkaBroker;

/// <summary>Reads a request body; strings, bytes and arrays in the compact form where the version is flexible.</summary>
internal sealed class KafkaReader(byte[] data, int position, bool flexible)
{
    private int _position = position;

    public bool Flexible { get; set; } = flexible;

    public sbyte Int8() => (sbyte)data[_position++];

    public bool Bool() => Int8() != 0;

    public short Int16() { var v = BinaryPrimitives.ReadInt16BigEndian(data.AsSpan(_position)); _position += 2; return v; }

    public int Int32() { var v = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(_position)); _position += 4; return v; }

    public long Int64() { var v = BinaryPrimitives.ReadInt64BigEndian(data.AsSpan(_position)); _position += 8; return v; }

    public uint UVarint()
    {
        uint value = 0;
        for (var shift = 0; ; shift += 7)
        {
            var b = data[_position++];
            value |= (uint)(b & 0x7f) << shift;
            if ((b & 0x80) == 0) return value;
        }
    }

    /// <summary>A string that may be null; the header's client id is always classic, hence <paramref name="classic"/>.</summary>
    public string? NullableString(bool classic = false)
    {
        var length = Flexible && !classic ? (int)UVarint() - 1 : Int16();
        if (length < 0) return null;
        var s = Encoding.UTF8.GetString(data, _position, length);
        _position += length;
        return s;
    }

    public string String() => NullableString() ?? string.Empty;

    public byte[]? NullableBytes()
    {
        var length = Flexible ? (int)UVarint() - 1 : Int32();
        if (length < 0) return null;
        var bytes = data.AsSpan(_position, length).ToArray();
        _position += length;
        return bytes;
    }

    public byte[] Bytes() => NullableBytes() ?? [];

    /// <summary>The item count of an array, -1 for null.</summary>
    public int Count() => Flexible ? (int)UVarint() - 1 : Int32();

    /// <summary>Reads an array; null stays null.</summary>
    public List<T>? NullableArray<T>(Func<KafkaReader, T> item)
    {
        var count = Count();
        if (count < 0) return null;
        var items = new List<T>(count);
        for (var i = 0; i < count; i++) items.Add(item(this));
        return items;
    }

    public List<T> Array<T>(Func<KafkaReader, T> item) => NullableArray(item) ?? [];

    public List<int> Int32s() => Array(r => r.Int32());

    public List<string> Strings() => Array(r => r.String());

    /// <summary>Skips a tagged-field section (flexible versions only).</summary>
    public void Tags()
    {
        if (!Flexible) return;
        var count = UVarint();
        for (var i = 0; i < count; i++)
        {
            UVarint();
            _position += (int)UVarint();
        }
    }
}
