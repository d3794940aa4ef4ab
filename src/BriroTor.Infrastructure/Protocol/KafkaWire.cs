using System;
using System.Buffers;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>
/// The primitives with which the messages of the Kafka protocol are written and read.
/// </summary>
/// <remarks>
/// Kafka writes big-endian. The flexible versions of the messages write the length of strings,
/// bytes and arrays as an unsigned VARINT one more than the length, 0 meaning null.
/// </remarks>
internal static class KafkaWire
{
    /// <summary>
    /// Strict decoding makes malformed UTF-8 in a response throw DecoderFallbackException, which
    /// ReadUtf8 turns into InvalidDataException; no byte order mark is written before any string.
    /// </summary>
    private static readonly UTF8Encoding Utf8 = new(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true);

    /// <summary>Writes a signed byte.</summary>
    public static void WriteInt8(IBufferWriter<byte> writer, sbyte value)
    {
        Span<byte> destination = writer.GetSpan(1);
        destination[0] = (byte)value;
        writer.Advance(1);
    }

    /// <summary>Writes a boolean, true as 1, false as 0.</summary>
    public static void WriteBoolean(IBufferWriter<byte> writer, bool value) => WriteInt8(writer, value ? (sbyte)1 : (sbyte)0);

    /// <summary>Writes an INT16.</summary>
    public static void WriteInt16(IBufferWriter<byte> writer, short value)
    {
        Span<byte> destination = writer.GetSpan(2);
        BinaryPrimitives.WriteInt16BigEndian(destination, value);
        writer.Advance(2);
    }

    /// <summary>Writes an INT32.</summary>
    public static void WriteInt32(IBufferWriter<byte> writer, int value)
    {
        Span<byte> destination = writer.GetSpan(4);
        BinaryPrimitives.WriteInt32BigEndian(destination, value);
        writer.Advance(4);
    }

    /// <summary>Writes an INT64.</summary>
    public static void WriteInt64(IBufferWriter<byte> writer, long value)
    {
        Span<byte> destination = writer.GetSpan(8);
        BinaryPrimitives.WriteInt64BigEndian(destination, value);
        writer.Advance(8);
    }

    /// <summary>Writes an unsigned VARINT.</summary>
    public static void WriteUnsignedVarint(IBufferWriter<byte> writer, uint value) => WriteUnsignedVarlong(writer, value);

    /// <summary>Writes a zigzag-coded varint.</summary>
    public static void WriteVarint(IBufferWriter<byte> writer, int value) => WriteUnsignedVarint(writer, unchecked((uint)((value << 1) ^ (value >> 31))));

    /// <summary>Writes a zigzag-coded varlong.</summary>
    public static void WriteVarlong(IBufferWriter<byte> writer, long value) => WriteUnsignedVarlong(writer, unchecked((ulong)((value << 1) ^ (value >> 63))));

    /// <summary>Writes a STRING, a length INT16 and UTF-8 content.</summary>
    public static void WriteString(IBufferWriter<byte> writer, string value)
    {
        ArgumentNullException.ThrowIfNull(value);
        WriteNullableString(writer, value);
    }

    /// <summary>Writes a NULLABLE_STRING.</summary>
    public static void WriteNullableString(IBufferWriter<byte> writer, string? value)
    {
        if (value is null)
        {
            WriteInt16(writer, -1);
            return;
        }

        int byteCount = Utf8.GetByteCount(value);
        // The length is checked in encoded bytes, not in characters, because a character can take
        // up to four UTF-8 bytes.
        if (byteCount > short.MaxValue)
        {
            throw new ArgumentOutOfRangeException(nameof(value), byteCount, "A string of Kafka is at most 32767 bytes long.");
        }

        WriteInt16(writer, (short)byteCount);
        WriteUtf8(writer, value, byteCount);
    }

    /// <summary>Writes a COMPACT_STRING, an unsigned VARINT one byte more than the length, and UTF-8 content.</summary>
    public static void WriteCompactString(IBufferWriter<byte> writer, string value)
    {
        ArgumentNullException.ThrowIfNull(value);
        WriteCompactNullableString(writer, value);
    }

    /// <summary>Writes a COMPACT_NULLABLE_STRING, 0 means null, otherwise one byte more than the length and UTF-8 content.</summary>
    public static void WriteCompactNullableString(IBufferWriter<byte> writer, string? value)
    {
        if (value is null)
        {
            WriteUnsignedVarint(writer, 0);
            return;
        }

        int byteCount = Utf8.GetByteCount(value);
        // An empty string is written as 1 and null as 0, so the two stay distinguishable on the
        // wire.
        WriteUnsignedVarint(writer, unchecked((uint)(byteCount + 1)));
        WriteUtf8(writer, value, byteCount);
    }

    /// <summary>Writes BYTES, a length INT32 and raw content.</summary>
    public static void WriteBytes(IBufferWriter<byte> writer, ReadOnlySpan<byte> value)
    {
        WriteInt32(writer, value.Length);
        writer.Write(value);
    }

    /// <summary>Writes a COMPACT_BYTES, an unsigned VARINT one byte more than the length, and raw content.</summary>
    public static void WriteCompactBytes(IBufferWriter<byte> writer, ReadOnlySpan<byte> value)
    {
        WriteUnsignedVarint(writer, unchecked((uint)(value.Length + 1)));
        writer.Write(value);
    }

    /// <summary>Writes the item count of an ARRAY, -1 means null.</summary>
    public static void WriteArrayCount(IBufferWriter<byte> writer, int? count) => WriteInt32(writer, count ?? -1);

    /// <summary>Writes the item count of a COMPACT_ARRAY, 0 means null, otherwise one item more.</summary>
    public static void WriteCompactArrayCount(IBufferWriter<byte> writer, int? count) => WriteUnsignedVarint(writer, unchecked((uint)((count ?? -1) + 1)));

    /// <summary>Writes a UUID as its 16 bytes, big-endian.</summary>
    public static void WriteUuid(IBufferWriter<byte> writer, Guid value)
    {
        Span<byte> destination = writer.GetSpan(16);
        // A Guid always fits in the 16 bytes just asked for, so the result of TryWriteBytes is not
        // checked.
        value.TryWriteBytes(destination, bigEndian: true, out _);
        writer.Advance(16);
    }

    /// <summary>Writes an empty tagged field section, a zero as its field count.</summary>
    public static void WriteEmptyTaggedFields(IBufferWriter<byte> writer) => WriteUnsignedVarint(writer, 0);

    /// <summary>Reads a signed byte.</summary>
    public static sbyte ReadInt8(ref SequenceReader<byte> reader)
    {
        if (!reader.TryRead(out byte value)) throw PastTheEnd();
        return (sbyte)value;
    }

    /// <summary>Reads a boolean, every value except 0 is true.</summary>
    public static bool ReadBoolean(ref SequenceReader<byte> reader) => ReadInt8(ref reader) != 0;

    /// <summary>Reads an INT16.</summary>
    public static short ReadInt16(ref SequenceReader<byte> reader)
    {
        if (!reader.TryReadBigEndian(out short value)) throw PastTheEnd();
        return value;
    }

    /// <summary>Reads an INT32.</summary>
    public static int ReadInt32(ref SequenceReader<byte> reader)
    {
        if (!reader.TryReadBigEndian(out int value)) throw PastTheEnd();
        return value;
    }

    /// <summary>Reads an INT64.</summary>
    public static long ReadInt64(ref SequenceReader<byte> reader)
    {
        if (!reader.TryReadBigEndian(out long value)) throw PastTheEnd();
        return value;
    }

    /// <summary>Reads an unsigned VARINT of at most 32 bits.</summary>
    public static uint ReadUnsignedVarint(ref SequenceReader<byte> reader)
    {
        // Five bytes carry 35 bits, so a five-byte value can still exceed 32 bits and is checked
        // below.
        ulong value = ReadUnsignedVarlong(ref reader, maximumBytes: 5);
        if (value > uint.MaxValue)
        {
            throw new InvalidDataException("An unsigned varint of Kafka is at most 32 bits.");
        }

        return (uint)value;
    }

    /// <summary>Reads a zigzag-coded varint.</summary>
    public static int ReadVarint(ref SequenceReader<byte> reader)
    {
        uint raw = ReadUnsignedVarint(ref reader);
        // Undoes the zigzag: 3 gives (3 >> 1) ^ -1 = -2, and 4 gives 2 ^ 0 = 2.
        return unchecked((int)(raw >> 1) ^ -(int)(raw & 1));
    }

    /// <summary>Reads a zigzag-coded varlong.</summary>
    public static long ReadVarlong(ref SequenceReader<byte> reader)
    {
        ulong raw = ReadUnsignedVarlong(ref reader, maximumBytes: 10);
        return unchecked((long)(raw >> 1) ^ -(long)(raw & 1));
    }

    /// <summary>Reads a STRING, refusing one that is null.</summary>
    public static string ReadString(ref SequenceReader<byte> reader) => ReadNullableString(ref reader) ?? throw new InvalidDataException("A string of Kafka that may not be null is null.");

    /// <summary>Reads a NULLABLE_STRING, -1 as length means no string.</summary>
    public static string? ReadNullableString(ref SequenceReader<byte> reader)
    {
        short length = ReadInt16(ref reader);
        if (length < 0)
        {
            // Only -1 stands for null; any other negative length is treated as corrupt input.
            return length == -1 ? null : throw new InvalidDataException($"A string of Kafka of {length} bytes is no string.");
        }

        return ReadUtf8(ref reader, length);
    }

    /// <summary>Reads a COMPACT_STRING.</summary>
    public static string ReadCompactString(ref SequenceReader<byte> reader) => ReadCompactNullableString(ref reader) ?? throw new InvalidDataException("A compact string of Kafka that may not be null is null.");

    /// <summary>Reads a COMPACT_NULLABLE_STRING.</summary>
    public static string? ReadCompactNullableString(ref SequenceReader<byte> reader)
    {
        uint length = ReadUnsignedVarint(ref reader);
        return length == 0 ? null : ReadUtf8(ref reader, Length(length - 1));
    }

    /// <summary>Reads BYTES, an empty field where they are null.</summary>
    public static byte[] ReadBytes(ref SequenceReader<byte> reader)
    {
        int length = ReadInt32(ref reader);
        if (length < 0)
        {
            // Null bytes come back as an empty array, so callers cannot tell null bytes from empty
            // ones.
            return length == -1 ? Array.Empty<byte>() : throw new InvalidDataException($"Bytes of Kafka of {length} bytes are no bytes.");
        }

        return ReadRaw(ref reader, length);
    }

    /// <summary>Reads a COMPACT_BYTES, an empty field where they are null.</summary>
    public static byte[] ReadCompactBytes(ref SequenceReader<byte> reader)
    {
        uint length = ReadUnsignedVarint(ref reader);
        return length == 0 ? [] : ReadRaw(ref reader, Length(length - 1));
    }

    /// <summary>Reads the item count of an ARRAY, null where the message omits them.</summary>
    public static int? ReadArrayCount(ref SequenceReader<byte> reader)
    {
        int count = ReadInt32(ref reader);
        return count switch
        {
            < 0 when count == -1 => null,
            < 0 => throw new InvalidDataException($"An array of Kafka of {count} items is no array."),
            _ => Items(count, reader.Remaining),
        };
    }

    /// <summary>Reads the item count of a COMPACT_ARRAY, null where the message omits them.</summary>
    public static int? ReadCompactArrayCount(ref SequenceReader<byte> reader)
    {
        uint count = ReadUnsignedVarint(ref reader);
        return count == 0 ? null : Items(Length(count - 1), reader.Remaining);
    }

    /// <summary>Reads a UUID.</summary>
    public static Guid ReadUuid(ref SequenceReader<byte> reader)
    {
        // A guid is 16 bytes long, read big-endian.
        Span<byte> bytes = stackalloc byte[16];
        if (!reader.TryCopyTo(bytes)) throw PastTheEnd();
        // TryCopyTo does not move the reader, so it is advanced separately.
        reader.Advance(bytes.Length);
        return new Guid(bytes, bigEndian: true);
    }

    /// <summary>Skips the unknown tagged fields of a response of a flexible version.</summary>
    public static void SkipTaggedFields(ref SequenceReader<byte> reader)
    {
        uint count = ReadUnsignedVarint(ref reader);
        for (uint i = 0; i < count; i++)
        {
            // The tag number is read and thrown away; only its length matters for skipping.
            ReadUnsignedVarint(ref reader);

            int length = Length(ReadUnsignedVarint(ref reader));
            // The length is checked before Advance so that a short frame throws
            // InvalidDataException rather than an argument exception.
            if (reader.Remaining < length) throw PastTheEnd();
            reader.Advance(length);
        }
    }

    private static void WriteUnsignedVarlong(IBufferWriter<byte> writer, ulong value)
    {
        // Seven bits count, the eighth says that another byte follows; at most ten bytes.
        Span<byte> destination = writer.GetSpan(10);
        int length = 0;
        while (value >= 0x80UL)
        {
            // The cast keeps the low seven bits, and the OR sets the continuation bit on every
            // byte but the last.
            destination[length++] = (byte)(value | 0x80UL);
            value >>= 7;
        }

        destination[length++] = (byte)value;
        writer.Advance(length);
    }

    private static ulong ReadUnsignedVarlong(ref SequenceReader<byte> reader, int maximumBytes)
    {
        ulong value = 0;
        for (int i = 0; i < maximumBytes; i++)
        {
            if (!reader.TryRead(out byte current)) throw PastTheEnd();

            // Groups arrive least significant first; byte i fills bits 7*i to 7*i+6.
            value |= (current & 0x7FUL) << (7 * i);

            if ((current & 0x80) == 0)
            {
                return value;
            }
        }

        // Reached when the continuation bit is still set after the last permitted byte.
        throw new InvalidDataException($"A varint of Kafka is at most {maximumBytes} bytes long.");
    }

    private static void WriteUtf8(IBufferWriter<byte> writer, string value, int length)
    {
        Span<byte> destination = writer.GetSpan(length);
        // The span was sized from GetByteCount, so the encoder fills exactly length bytes.
        Utf8.GetBytes(value.AsSpan(), destination);
        writer.Advance(length);
    }

    private static string ReadUtf8(ref SequenceReader<byte> reader, int length)
    {
        try
        {
            return Utf8.GetString(ReadRaw(ref reader, length));
        }
        catch (DecoderFallbackException ex)
        {
            throw new InvalidDataException("A string of Kafka is not UTF-8.", ex);
        }
    }

    private static byte[] ReadRaw(ref SequenceReader<byte> reader, int length)
    {
        if (reader.Remaining < length) throw PastTheEnd();

        byte[] value = new byte[length];
        // The length was checked above, so the copy cannot fail and its result is not checked.
        reader.TryCopyTo(value);
        reader.Advance(length);
        return value;
    }

    private static int Length(uint length)
    {
        if (length > int.MaxValue)
        {
            // Guards the cast to int; a length above int.MaxValue would turn negative.
            throw new InvalidDataException("A field of Kafka is longer than a frame can be.");
        }

        return (int)length;
    }

    private static int Items(int count, long remaining)
    {
        if (count > remaining)
        {
            throw new InvalidDataException($"An array of Kafka of {count} items is longer than what is left.");
        }

        return count;
    }

    private static InvalidDataException PastTheEnd() => new("A field of Kafka runs past the end of what was read.");
}
