/*
 * Parse joins physical lines into logical ones with EndsContinued and skips blank and comment
 * lines. It cuts each logical line at its first unescaped separator with Split, then runs both
 * halves through Unescape before storing them, so an escaped separator can still sit inside a key.
 */
using System.Globalization;
using System.Text;

namespace BriroTor.Infrastructure.Connections.Imports;

/// <summary>
/// .properties text into the map a Java client reads as an override file —
/// '=', ':' or whitespace separate, '#' and '!' comment, a trailing backslash
/// continues. The LAST definition of a key wins, nothing is split on dots.
/// </summary>
internal static class JavaProperties
{
    public static IReadOnlyDictionary<string, string> Parse(string text)
    {
        ArgumentNullException.ThrowIfNull(text);
        var values = new Dictionary<string, string>(StringComparer.Ordinal);
        // Normalizing CRLF and CR to \n first lets one Split handle files from any platform.
        var lines = text.ReplaceLineEndings("\n").Split('\n');
        for (var index = 0; index < lines.Length; index++)
        {
            var line = lines[index].TrimStart(' ', '\t', '\f');
            if (line.Length == 0 || line[0] is '#' or '!')
                continue;
            var builder = new StringBuilder();
            // Each continued line loses its final backslash, and the next line loses its leading
            // whitespace. The index + 1 bound stops at the last line, and a following line that
            // starts with '#' is joined rather than skipped as a comment.
            while (EndsContinued(line) && index + 1 < lines.Length)
            {
                builder.Append(line, 0, line.Length - 1);
                line = lines[++index].TrimStart(' ', '\t', '\f');
            }

            // A last line that still ends continued has no successor, so only its backslash is
            // dropped.
            builder.Append(EndsContinued(line) ? line[..^1] : line);
            var (key, value) = Split(builder.ToString());
            values[Unescape(key)] = Unescape(value);
        }

        return values;
    }

    /// <summary>True when the line ends in an odd run of backslashes.</summary>
    private static bool EndsContinued(string line)
    {
        var run = 0;
        while (run < line.Length && line[line.Length - 1 - run] == '\\')
            run++;
        // Two trailing backslashes are one escaped backslash and do not continue the line; three
        // do.
        return run % 2 == 1;
    }

    /// <summary>Key — first unescaped separator, the real Java rule.</summary>
    private static (string Key, string Value) Split(string line)
    {
        var index = 0;
        while (index < line.Length && line[index] is not ('\t' or '\f' or ' ' or ':' or '='))
            index += line[index] == '\\' ? 2 : 1;
        // Skipping two from a trailing backslash can overshoot the end by one; clamping keeps the
        // slices in range.
        index = Math.Min(index, line.Length);
        var key = line[..index];
        while (index < line.Length && line[index] is '\t' or '\f' or ' ')
            index++;
        // At most one ':' or '=' is consumed, with whitespace on either side, so "k : = v" gives
        // the value "= v".
        if (index < line.Length && line[index] is ':' or '=')
            index++;
        while (index < line.Length && line[index] is '\t' or '\f' or ' ')
            index++;
        return (key, line[index..]);
    }

    /// <summary>\t \n \r \f \uXXXX — the Java escapes; other pairs are their own char.</summary>
    private static string Unescape(string text)
    {
        if (!text.Contains('\\', StringComparison.Ordinal))
            return text;
        var builder = new StringBuilder(text.Length);
        for (var index = 0; index < text.Length; index++)
        {
            if (text[index] != '\\' || index + 1 == text.Length)
            {
                builder.Append(text[index]);
                continue;
            }

            var escaped = text[++index];
            switch (escaped)
            {
                case 't':
                    builder.Append('\t');
                    break;
                case 'n':
                    builder.Append('\n');
                    break;
                case 'r':
                    builder.Append('\r');
                    break;
                case 'f':
                    builder.Append('\f');
                    break;
                case 'u' when index + 4 < text.Length
                              && int.TryParse(text.AsSpan(index + 1, 4), NumberStyles.AllowHexSpecifier,
                                  CultureInfo.InvariantCulture, out var unit):
                    builder.Append((char)unit);
                    index += 4;
                    break;
                default:
                    builder.Append(escaped);
                    break;
            }
        }

        return builder.ToString();
    }
}
