/*
 * Checks message reading and display without a cluster. Reading plans partition spans, arranges
 * gathered messages into a page and yields a continuation that plans the next spans, for latest
 * and earliest starts; start offsets and moments are parsed from text. Bodies and one-line payload
 * summaries are decoded as null, empty, JSON, text or binary, with large bodies cut.
 */
using System.Text;
using BriroTor.Domain.Messages;
using BriroTor.Domain.Topics;

namespace BriroTor.Tests;

public sealed class MessageTests
{
    private static readonly DateTimeOffset Noon = new(2026, 12, 13, 12, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// Builds a read of topic orders from the given start; TryParse failing throws instead.
    /// </summary>
    private static ReadRequest Reading(ReadStart start) => new()
    {
        Topic = TopicName.TryParse("orders", out var name, out _) ? name : throw new InvalidOperationException(),
        Start = start,
    };

    /// <summary>
    /// Each message is stamped that many seconds after Noon, with no key and a one-byte value.
    /// </summary>
    private static Message At(int partition, long offset, int second) => new()
    {
        Partition = partition,
        Offset = offset,
        Timestamp = Noon.AddSeconds(second),
        TimestampKind = TimestampKind.Created,
        Key = MessagePayload.Of(null),
        Value = MessagePayload.Of([1]),
        Size = new MessageSize(1),
    };

    [Fact]
    public void A_latest_page_is_the_newest_first_and_continues_below_what_it_showed()
    {
        var latest = Reading(ReadStart.Latest);
        // Partition 0 holds offsets 0 to 250; a latest read covers its last 100, 150 to 250.
        var span = latest.SpanOf(0, 0, 250)!;
        var gathered = Enumerable.Range(150, 100).Select(offset => At(0, offset, (int)offset)).ToList();

        var page = latest.Arrange(gathered, [span with { Reached = 250 }]);
        // The continuation plans the 100 offsets just below those shown, 50 to 150.
        var next = Reading(page.Next!).SpanOf(0, 0, 250)!;

        Assert.Equal((150, 250), (span.From, span.To));
        Assert.Equal(249, page.Messages[0].Offset);
        Assert.True(page.LimitReached);
        Assert.Equal((2, true), (page.Next!.Page, page.Next.Backward));
        Assert.Equal((50, 150), (next.From, next.To));
    }

    [Fact]
    public void An_earliest_page_merges_partitions_by_time_and_continues_from_the_first_message_not_shown()
    {
        var earliest = Reading(ReadStart.Earliest);
        // Each partition spans 0 to 300 and was read up to 80, so 160 messages are gathered for a
        // page of 100.
        IReadOnlyList<PartitionSpan> spans = [earliest.SpanOf(0, 0, 300)! with { Reached = 80 }, earliest.SpanOf(1, 0, 300)! with { Reached = 80 }];
        // Partition 0 is stamped on even seconds and partition 1 on odd ones, so the page alternates.
        var gathered = Enumerable.Range(0, 80).SelectMany(offset => new[] { At(0, offset, offset * 2), At(1, offset, (offset * 2) + 1) }).ToList();

        var page = earliest.Arrange(gathered, spans);
        var next = Reading(page.Next!);

        Assert.Equal([0, 1, 0, 1], page.Messages.Take(4).Select(message => message.Partition));
        Assert.Equal(100, page.Messages.Count);
        // Alternating, the 100 shown take 50 from each partition, so each continues at offset 50.
        Assert.Equal(new Dictionary<int, long> { [0] = 50, [1] = 50 }, page.Next!.Offsets);
        Assert.Equal((50, 300), (next.SpanOf(0, 0, 900)!.From, next.SpanOf(0, 0, 900)!.To));
    }

    [Fact]
    public void A_start_is_read_from_an_offset_or_a_moment_and_refused_otherwise()
    {
        // Leading zeros are accepted while a negative offset is refused.
        Assert.True(ReadStart.TryOffset("007", out var offset, out _));
        Assert.False(ReadStart.TryOffset("-1", out _, out var badOffset));
        // The text is read in a zone one hour ahead of UTC, so 14:30 there is 13:30 UTC; a time
        // without a date is refused.
        Assert.True(ReadStart.TryTimestamp("2026-12-13 14:30", TimeZoneInfo.CreateCustomTimeZone("plus one", TimeSpan.FromHours(1), "plus one", "plus one"), out var moment, out _));
        Assert.False(ReadStart.TryTimestamp("14:30", TimeZoneInfo.Utc, out _, out var badMoment));

        Assert.Equal(7, offset.Offset);
        Assert.Equal(new DateTimeOffset(2026, 12, 13, 13, 30, 0, TimeSpan.Zero), moment.Timestamp);
        Assert.Equal(("garvotec.messages.offset_invalid", "garvotec.messages.timestamp_invalid"), (badOffset.Code, badMoment.Code));
    }

    [Fact]
    public void A_body_is_decoded_as_null_empty_json_text_or_binary()
    {
        var tombstone = MessageBody.Of(null);
        var empty = MessageBody.Of([]);
        var json = MessageBody.Of("{\"id\":150}"u8.ToArray());
        var text = MessageBody.Of(Encoding.UTF8.GetBytes("pedido recebido\nàs 14:00"));
        var binary = MessageBody.Of([0x00, 0xff, 0x10, 0x4b]);

        Assert.Equal((BodyKind.Null, BodyKind.Empty), (tombstone.Kind, empty.Kind));
        // JSON is re-indented for display while its size stays that of the 10 raw bytes.
        Assert.Equal((BodyKind.Json, "{\n  \"id\": 150\n}", 10L), (json.Kind, json.Text.ReplaceLineEndings("\n"), json.Size.Bytes));
        Assert.Equal((BodyKind.Text, "pedido recebido\nàs 14:00"), (text.Kind, text.Text));
        // Binary is shown as a hex dump: an offset, the bytes, padding for the rest of the row,
        // then the characters with unprintable bytes as dots.
        Assert.Equal((BodyKind.Binary, "00000000  00 ff 10 4b" + new string(' ', 38) + "...K"), (binary.Kind, binary.Text));
        Assert.False(binary.Cut);
    }

    [Fact]
    public void A_body_past_what_is_shown_is_cut_and_a_payload_is_summed_up_on_one_line()
    {
        var large = MessageBody.Of(new byte[MessageBody.ShownBytes + 1]);

        Assert.True(large.Cut);
        // One byte over the limit cuts the body, and the dump shows only the shown bytes, 16 per
        // line.
        Assert.Equal(MessageBody.ShownBytes / 16, large.Text.Split('\n').Length);
        Assert.Equal("64 KB", new MessageSize(MessageBody.ShownBytes).ToString(System.Globalization.CultureInfo.InvariantCulture));
        // CRLF and LF each become a single return mark, so the summary stays on one line.
        Assert.Equal((PayloadKind.Text, "a⏎b⏎c"), (MessagePayload.Of("a\r\nb\nc"u8.ToArray()).Kind, MessagePayload.Of("a\r\nb\nc"u8.ToArray()).Summary));
        Assert.Equal((PayloadKind.Binary, "0x00ff10"), (MessagePayload.Of([0x00, 0xff, 0x10]).Kind, MessagePayload.Of([0x00, 0xff, 0x10]).Summary));
        Assert.Equal(PayloadKind.Null, MessagePayload.Of(null).Kind);
    }
}
