using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Connections;

/// <summary>
/// The comma separated HOST:PORT addresses a Kafka client first dials, in the
/// order written. A bracketed host is an IPv6 literal.
/// </summary>
public sealed record BootstrapServers
{
    public const int MaximumCount = 20;

    public const int DefaultPort = 9092;

    private const int HighestPort = 65535;

    private BootstrapServers(IReadOnlyList<string> servers) => Servers = servers;

    public IReadOnlyList<string> Servers { get; }

    /// <summary>
    /// The form handed to a client: a single line, written comma separated
    /// without spaces.
    /// </summary>
    public string Normalized => string.Join(',', Servers);

    /// <summary>
    /// The form shown back: comma and space separated, same order.
    /// </summary>
    public string Display => string.Join(", ", Servers);

    /// <summary>
    /// Parses whatever was written: comma separated HOST:PORT, each one optional,
    /// commas and spaces around them never matter, duplicates collapsed. Every
    /// malformed piece is a USER error and names itself.
    /// </summary>
    /// <param name="text">The written text.</param>
    /// <param name="servers">The normalized list when the text is valid; <see langword="null"/> otherwise.</param>
    /// <param name="error">The USER error naming the first problem found when the text is not valid.</param>
    /// <returns><see langword="true"/> when the text is valid; otherwise <see langword="false"/>.</returns>
    public static bool TryParse(string text, [NotNullWhen(true)] out BootstrapServers? servers, [NotNullWhen(false)] out Error? error)
    {
        servers = null;

        // Null text counts as empty; blank pieces such as " , ," drop out, leaving nothing and a
        // ServersRequired error.
        var pieces = (text ?? string.Empty)
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        if (pieces.Length is 0)
        {
            error = ConnectionErrors.ServersRequired();
            return false;
        }

        var normalized = new List<string>(pieces.Length);
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var written in pieces)
        {
            // The first malformed piece ends the parse, so later pieces are never checked.
            if (!TryServer(written, out var server, out error))
            {
                return false;
            }

            // Duplicates are found after normalizing, ignoring case: "Kafka" and "kafka:9092"
            // collapse, keeping the first.
            if (seen.Add(server))
            {
                normalized.Add(server);
            }
        }

        // The limit counts distinct servers, so more than twenty written pieces can pass when some
        // repeat.
        if (normalized.Count is > MaximumCount)
        {
            error = ConnectionErrors.TooManyServers();
            return false;
        }

        servers = new BootstrapServers(normalized);
        error = null;
        return true;
    }

    public override string ToString() => Normalized;

    private static bool TryServer(string written, [NotNullWhen(true)] out string? server, [NotNullWhen(false)] out Error? error)
    {
        server = null;
        var bracketed = written.StartsWith('[');

        string host;
        string? portWritten;
        if (bracketed)
        {
            var close = written.IndexOf(']', StringComparison.Ordinal);
            var rest = close < 0 ? string.Empty : written[(close + 1)..];
            if (close < 0 || (rest.Length > 0 && !rest.StartsWith(':')))
            {
                error = ConnectionErrors.HostInvalid();
                return false;
            }

            host = written[1..close];
            // A trailing colon, as in "[::1]:", gives an empty port, which fails as out of range.
            portWritten = rest.Length > 0 ? rest[1..] : null;
        }
        else
        {
            // The last colon splits off the port; an unbracketed IPv6 address leaves a colon in
            // the host and is rejected below.
            var colon = written.LastIndexOf(':');
            host = colon < 0 ? written : written[..colon];
            portWritten = colon < 0 ? null : written[(colon + 1)..];
        }

        if (host.Length is 0 || host.Any(char.IsWhiteSpace) || host.Contains('/', StringComparison.Ordinal)
            || (!bracketed && host.Contains(':', StringComparison.Ordinal)))
        {
            error = ConnectionErrors.HostInvalid();
            return false;
        }

        // A missing port becomes 9092, so "kafka" is stored as "kafka:9092".
        var port = DefaultPort;
        if (portWritten is not null && !IsPort(portWritten, out port))
        {
            error = ConnectionErrors.PortOutOfRange();
            return false;
        }

        var hostWritten = bracketed ? "[" + host + "]" : host;
        server = string.Create(CultureInfo.InvariantCulture, $"{hostWritten}:{port}");
        error = null;
        return true;
    }

    private static bool IsPort(string text, out int port)
    {
        port = 0;
        // Only ASCII digits pass; a value too large for int fails TryParse and, like 0, reports
        // out of range.
        return text.Length is > 0
            && text.All(char.IsAsciiDigit)
            && int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out port)
            && port is >= 1 and <= HighestPort;
    }
}
