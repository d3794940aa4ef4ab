using Jalronor.Sdk.Domain;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace BriroTor.Domain.Messages;

/// <summary>Where, on the cluster behind a read, a reading begins.</summary>
public sealed record ReadStart
{
    /// <summary>The timestamp formats accepted, tried in this order.</summary>
    public static IReadOnlyList<string> TimestampFormats { get; } = ["yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss"];

    /// <summary>From the end of every partition, backward — the history of what has been written.</summary>
    public static ReadStart Latest { get; } = new(ReadStartKind.Latest, null, null);

    /// <summary>From the start of every partition, forward — the retained log, oldest first.</summary>
    public static ReadStart Earliest { get; } = new(ReadStartKind.Earliest, null, null);

    /// <summary>Parses the offset the user typed, which reads from that offset of every partition, forward.</summary>
    public static bool TryOffset(string? text, [NotNullWhen(true)] out ReadStart? start, [NotNullWhen(false)] out Error? error)
    {
        // Null, empty, signed or spaced text fails here, as does a digit run beyond long.MaxValue,
        // each ending in OffsetInvalid. Leading zeros pass: "007" gives 7.
        if (!string.IsNullOrEmpty(text) && text.All(char.IsAsciiDigit) && long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var offset))
        {
            start = new ReadStart(ReadStartKind.Offset, offset, null);
            error = null;
            return true;
        }

        start = null;
        error = MessageErrors.OffsetInvalid();
        return false;
    }

    /// <summary>
    /// Parses a wall-clock moment in one of the <see cref="TimestampFormats"/>, read in
    /// <paramref name="zone"/>, and reads from it forward.
    /// </summary>
    public static bool TryTimestamp(string? text, TimeZoneInfo zone, [NotNullWhen(true)] out ReadStart? start, [NotNullWhen(false)] out Error? error)
    {
        ArgumentNullException.ThrowIfNull(zone);

        // Null text fails the parse rather than throwing. The first format matching the whole text
        // wins, so a time without its date is rejected.
        if (DateTime.TryParseExact(text, TimestampFormats.ToArray(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var clock))
        {
            // The DateTimeOffset constructor throws when a Utc or Local kind disagrees with the
            // offset. Unspecified keeps the typed clock time as it stands.
            var wall = DateTime.SpecifyKind(clock, DateTimeKind.Unspecified);

            // The zone's offset at that wall time applies, so 14:30 in a zone then at +01:00 is
            // 13:30 UTC.
            start = new ReadStart(ReadStartKind.Timestamp, null, new DateTimeOffset(wall, zone.GetUtcOffset(wall)));
            error = null;
            return true;
        }

        start = null;
        error = MessageErrors.TimestampInvalid();
        return false;
    }

    private ReadStart(ReadStartKind kind, long? offset, DateTimeOffset? timestamp)
    {
        Kind = kind;
        Offset = offset;
        Timestamp = timestamp;
        // Among fresh starts only Latest runs backward. Continue sets Backward itself.
        Backward = kind == ReadStartKind.Latest;
    }

    /// <summary>What the start is.</summary>
    public ReadStartKind Kind { get; }

    /// <summary>The offset a <see cref="ReadStartKind.Offset"/> start begins at; otherwise <see langword="null"/>.</summary>
    public long? Offset { get; }

    /// <summary>The moment a <see cref="ReadStartKind.Timestamp"/> start begins at; otherwise <see langword="null"/>.</summary>
    public DateTimeOffset? Timestamp { get; }

    /// <summary>
    /// The 1-based page to open first. <c>1</c> unless the start continues a reading.
    /// </summary>
    public int Page { get; private init; } = 1;

    /// <summary>
    /// Whether the reading runs backward. Set for a <see cref="ReadStartKind.Latest"/> start, and given
    /// explicitly when a reading is continued.
    /// </summary>
    public bool Backward { get; private init; }

    /// <summary>
    /// The offset each partition of a continued reading has reached; empty otherwise.
    /// </summary>
    public IReadOnlyDictionary<int, long> Offsets { get; private init; } = new Dictionary<int, long>();

    /// <summary>
    /// The end offset of each partition of a continued reading; empty otherwise.
    /// </summary>
    public IReadOnlyDictionary<int, long> Ends { get; private init; } = new Dictionary<int, long>();

    /// <summary>
    /// The half-open offset runs still left per partition; empty while there are none. Each partition's
    /// list is ordered by the runs' ends, highest first.
    /// </summary>
    public IReadOnlyDictionary<int, IReadOnlyList<OffsetRun>> Rests { get; private init; } = new Dictionary<int, IReadOnlyList<OffsetRun>>();

    /// <summary>A reading that has kept reading in <paramref name="backward"/>'s direction, beginning at page <paramref name="page"/>.</summary>
    /// <exception cref="ArgumentException"><paramref name="offsets"/>, <paramref name="ends"/> or <paramref name="rests"/> is one a reading could never carry.</exception>
    /// <remarks>
    /// It takes the offsets over as its own copies, and keeps only the partitions of
    /// <paramref name="rests"/> that hold runs.
    /// </remarks>
    public static ReadStart Continue(int page, bool backward, IReadOnlyDictionary<int, long> offsets, IReadOnlyDictionary<int, long> ends, IReadOnlyDictionary<int, IReadOnlyList<OffsetRun>>? rests = null)
    {
        ArgumentNullException.ThrowIfNull(offsets);
        ArgumentNullException.ThrowIfNull(ends);
        // Page 1 is a fresh start, so a continued reading opens on page 2 or later.
        ArgumentOutOfRangeException.ThrowIfLessThan(page, 2);

        // Ends may hold extra partitions. Only partitions with an offset must have one.
        if (offsets.Any(offset => offset.Value < 0 || !ends.TryGetValue(offset.Key, out var end) || end < 0))
        {
            throw new ArgumentException("Every partition continued has an end, and no offset is negative.", nameof(offsets));
        }

        rests ??= new Dictionary<int, IReadOnlyList<OffsetRun>>();

        // Runs are half-open, so From < To means each holds an offset. Their To is not checked
        // against Ends.
        if (rests.Any(rest => !offsets.ContainsKey(rest.Key) || rest.Value.Any(run => run.From < 0 || run.From >= run.To)))
        {
            throw new ArgumentException("Every partition with runs left has an offset, and every run holds an offset.", nameof(rests));
        }

        // Partitions whose run list is empty are dropped. Runs with equal ends keep their given
        // order, as the sort is stable.
        return new ReadStart(ReadStartKind.Continue, null, null) { Page = page, Backward = backward, Offsets = new Dictionary<int, long>(offsets), Ends = new Dictionary<int, long>(ends), Rests = rests.Where(static rest => rest.Value.Count > 0).ToDictionary<KeyValuePair<int, IReadOnlyList<OffsetRun>>, int, IReadOnlyList<OffsetRun>>(static rest => rest.Key, static rest => [.. rest.Value.OrderByDescending(static run => run.To)]) };
    }
}
