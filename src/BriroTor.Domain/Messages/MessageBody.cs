using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace BriroTor.Domain.Messages;

/// <summary>
/// A key, value or header of one record, decoded for reading in full: JSON laid out on indented lines,
/// other UTF-8 text as it is, and anything else as a hex dump.
/// </summary>
public sealed record MessageBody
{
    /// <summary>The most characters of text or JSON shown; the rest is cut.</summary>
    public const int ShownLength = 1024 * 1024;

    /// <summary>The most bytes a hex dump shows; the rest is cut.</summary>
    public const int ShownBytes = 64 * 1024;

    /// <summary>Bytes per line of a hex dump.</summary>
    private const int LineBytes = 16;

    private static readonly UTF8Encoding Strict = new(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true);

    /// <summary>
    /// Indented as an editor would lay it out, with the text's own characters kept rather than escaped.
    /// </summary>
    private static readonly JsonWriterOptions Indented = new()
    {
        Indented = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>What the bytes were found to be.</summary>
    public required BodyKind Kind { get; init; }

    /// <summary>The text shown; empty for <see cref="BodyKind.Null"/> and <see cref="BodyKind.Empty"/>.</summary>
    public required string Text { get; init; }

    /// <summary>The size of the bytes themselves, not of <see cref="Text"/>.</summary>
    public required MessageSize Size { get; init; }

    /// <summary>Whether <see cref="Text"/> stops short of the whole body.</summary>
    public required bool Cut { get; init; }

    /// <summary>
    /// Decodes <paramref name="bytes"/>: <c>null</c> is <see cref="BodyKind.Null"/> (a tombstone's value),
    /// no bytes <see cref="BodyKind.Empty"/>, a JSON object or array <see cref="BodyKind.Json"/>, other
    /// UTF-8 without control characters <see cref="BodyKind.Text"/>, and the rest
    /// <see cref="BodyKind.Binary"/>.
    /// </summary>
    public static MessageBody Of(byte[]? bytes)
    {
        if (bytes is null)
        {
            return new MessageBody { Kind = BodyKind.Null, Text = string.Empty, Size = new MessageSize(0), Cut = false };
        }

        var size = new MessageSize(bytes.Length);
        if (bytes.Length == 0)
        {
            return new MessageBody { Kind = BodyKind.Empty, Text = string.Empty, Size = size, Cut = false };
        }

        if (TextOf(bytes) is not { } text)
        {
            // Only the first ShownBytes are dumped, so a large binary value costs no more than that.
            var dumped = Math.Min(bytes.Length, ShownBytes);
            return new MessageBody { Kind = BodyKind.Binary, Text = Dump(bytes.AsSpan(0, dumped)), Size = size, Cut = dumped < bytes.Length };
        }

        var json = JsonOf(bytes);
        var shown = json ?? text;
        return new MessageBody
        {
            Kind = json is null ? BodyKind.Text : BodyKind.Json,
            Text = shown.Length > ShownLength ? shown[..ShownLength] : shown,
            Size = size,
            Cut = shown.Length > ShownLength,
        };
    }

    /// <summary>
    /// The bytes as text when they are valid UTF-8 holding no control character but tab and line
    /// breaks; otherwise <c>null</c>.
    /// </summary>
    internal static string? TextOf(byte[] bytes)
    {
        string text;
        try
        {
            text = Strict.GetString(bytes);
        }
        catch (DecoderFallbackException)
        {
            return null;
        }

        return text.Any(static character => char.IsControl(character) && character is not ('\t' or '\n' or '\r'))
            ? null
            : text;
    }

    /// <summary>
    /// The bytes laid out on indented lines when they hold one JSON object or array; otherwise
    /// <c>null</c>. A bare number or string stays text.
    /// </summary>
    private static string? JsonOf(byte[] bytes)
    {
        var first = bytes.AsSpan().TrimStart(" \t\r\n"u8);
        if (first.IsEmpty || first[0] is not ((byte)'{' or (byte)'['))
        {
            return null;
        }

        try
        {
            using var document = JsonDocument.Parse(bytes);
            using var laid = new MemoryStream();
            using (var writer = new Utf8JsonWriter(laid, Indented))
            {
                document.RootElement.WriteTo(writer);
            }

            return Encoding.UTF8.GetString(laid.ToArray());
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// A hex dump, sixteen bytes a line: the offset, the bytes in hex and the bytes that are printable
    /// ASCII, with a dot for the others.
    /// </summary>
    private static string Dump(ReadOnlySpan<byte> bytes)
    {
        var dump = new StringBuilder();
        for (var at = 0; at < bytes.Length; at += LineBytes)
        {
            var line = bytes.Slice(at, Math.Min(LineBytes, bytes.Length - at));
            if (at > 0)
            {
                dump.Append('\n');
            }

            dump.Append(at.ToString("x8", CultureInfo.InvariantCulture)).Append("  ");
            var hex = string.Join(' ', line.ToArray().Select(static value => value.ToString("x2", CultureInfo.InvariantCulture)));
            dump.Append(hex.PadRight((LineBytes * 3) - 1)).Append("  ");
            foreach (var value in line)
            {
                dump.Append(value is >= 0x20 and < 0x7f ? (char)value : '.');
            }
        }

        return dump.ToString();
    }
}
