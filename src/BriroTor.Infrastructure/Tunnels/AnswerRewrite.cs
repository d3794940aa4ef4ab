using System.Buffers;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace BriroTor.Infrastructure.Tunnels;

/// <summary>
/// Walks one Response and re-emits it with its broker endpoints rewritten.
///
/// Copied rather than scanned for, because a naive byte search for the broker's host and port
/// also matches text inside the brokers' errorMessage fields.
///
/// The frame is copied only up to the start of a broker's host, so everything around it — an
/// error message quoting the real endpoint, an error string carrying other parts of the same
/// one — crosses unmodified by construction.
/// https://kafka.apache.org/protocol.html#protocol_types
/// </summary>
internal ref struct AnswerRewrite
{
    private readonly ReadOnlySpan<byte> _frame;
    private readonly Func<BrokerAddress, BrokerAddress> _relocate;
    private readonly ArrayBufferWriter<byte> _written;
    private int _at;
    /// <summary>
    /// Bytes before _copied are already in _written; _copied never passes _at.
    /// </summary>
    private int _copied;

    public AnswerRewrite(ReadOnlySpan<byte> frame, bool flexible, Func<BrokerAddress, BrokerAddress> relocate)
    {
        _frame = frame;
        _relocate = relocate;
        Flexible = flexible;
        // Capacity is a starting size only; a longer relocated host grows the buffer.
        _written = new(frame.Length + 64);
    }

    public bool Flexible { get; }

    /// <summary>Skips fields this walk leaves untouched.</summary>
    public void Skip(int bytes) => Take(bytes);

    /// <summary>
    /// Reads a collection's count — the signed four bytes, or the flexible form's unsigned base
    /// of one. A null collection reports as zero.
    /// </summary>
    public int Count()
    {
        // The compact form stores count plus one, so 0 (null) and 1 both yield zero.
        long count = Flexible ? (long)Varint() - 1 : BinaryPrimitives.ReadInt32BigEndian(Take(4));
        return count < 0 ? 0 : (int)count;
    }

    /// <summary>Reads a string's extent — two bytes, or the flexible form's varint plus one.</summary>
    public void SkipText() => Text();

    /// <summary>
    /// Skips a flexible object's tagged section. They appear wherever a caller asked for other
    /// optional fields, so the walk has to read past them rather than assume they are absent.
    /// </summary>
    public void SkipTags()
    {
        uint tags = Varint();
        for (uint i = 0; i < tags; i++)
        {
            // Tag number, discarded; its size and data follow.
            Varint();
            uint size = Varint();
            if (size > int.MaxValue) throw new InvalidDataException("A tagged field is longer than a frame can be.");
            Take((int)size);
        }
    }

    /// <summary>
    /// Reads one broker and, when relocation gives it another address, writes that address in
    /// place of its host and port.
    /// </summary>
    public void Broker()
    {
        int start = _at;
        string host = Text();
        int port = BinaryPrimitives.ReadInt32BigEndian(Take(4));
        // Null or empty hosts and non-positive ports pass through unchanged.
        if (string.IsNullOrEmpty(host) || port <= 0) return;

        var reported = new BrokerAddress { Host = host, Port = port };
        var relocated = _relocate(reported);
        if (relocated == reported) return;

        // Flush the untouched bytes up to this host, then drop the original host and port from
        // later copies.
        _written.Write(_frame[_copied..start]);
        WriteText(relocated.Host);
        BinaryPrimitives.WriteInt32BigEndian(_written.GetSpan(4), relocated.Port);
        _written.Advance(4);
        _copied = _at;
    }

    public readonly byte[] Finish()
    {
        _written.Write(_frame[_copied..]);
        var result = _written.WrittenSpan.ToArray();
        // The first four bytes are the size prefix, which excludes itself; a host of different
        // length changes it.
        BinaryPrimitives.WriteInt32BigEndian(result, result.Length - 4);
        return result;
    }

    private ReadOnlySpan<byte> Take(int bytes)
    {
        // Compared by subtraction so a huge count cannot overflow _at plus bytes.
        if (bytes < 0 || bytes > _frame.Length - _at)
            throw new InvalidDataException("A field runs past the end of the answer.");

        var slice = _frame.Slice(_at, bytes);
        _at += bytes;
        return slice;
    }

    private uint Varint()
    {
        uint result = 0;
        for (int shift = 0; shift < 35; shift += 7)
        {
            byte b = Take(1)[0];
            result |= (uint)(b & 0x7F) << shift;
            if ((b & 0x80) == 0) return result;
        }
        throw new InvalidDataException("A varint is longer than five bytes.");
    }

    private string Text()
    {
        // Length -1, or compact 0, marks a null string.
        long length = Flexible ? (long)Varint() - 1 : BinaryPrimitives.ReadInt16BigEndian(Take(2));
        return length < 0 ? null : Encoding.UTF8.GetString(Take((int)length));
    }

    private readonly void WriteText(string text)
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        if (Flexible)
        {
            // Compact length is byte count plus one: 300 bytes give 301, written 0xAD 0x02.
            uint n = (uint)bytes.Length + 1;
            for (; n >= 0x80; n >>= 7) _written.Write([(byte)(n | 0x80)]);
            _written.Write([(byte)n]);
        }
        else
        {
            // Throws OverflowException for hosts over 32767 UTF-8 bytes.
            BinaryPrimitives.WriteInt16BigEndian(_written.GetSpan(2), checked((short)bytes.Length));
            _written.Advance(2);
        }
        _written.Write(bytes);
    }
}
