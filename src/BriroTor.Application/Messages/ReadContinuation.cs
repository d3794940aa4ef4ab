using System.Buffers.Text;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using BriroTor.Domain.Messages;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Messages;

internal static class ReadContinuation
{
    // A continuation is training wheels for one ordered pass, not a public cursor: a token is accepted only against the topic and filter it was minted for, so it cannot be edited into another scope or kept around to page a topic that has drifted.
    private static readonly JsonSerializerOptions Format = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Topic and partition go into the token so TryRead can refuse it under any other scope. The
    /// dictionaries and lists are copied, so the token holds the position as it was when written.
    /// </summary>
    public static string Write(ReadStart next, TopicName topic, int? partition) =>
        Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(new Token
        {
            Topic = topic.Value,
            Partition = partition,
            Page = next.Page,
            Backward = next.Backward,
            Offsets = new Dictionary<int, long>(next.Offsets),
            Ends = new Dictionary<int, long>(next.Ends),
            Rests = next.Rests.ToDictionary(rest => rest.Key, rest => rest.Value.ToList()),
        }, Format));

    public static bool TryRead(string text, TopicName topic, int? partition, [NotNullWhen(true)] out ReadStart? start)
    {
        start = null;
        try
        {
            // Deserialize yields null for a JSON null, and Base64Url text that does not decode
            // throws FormatException, which the catch below turns into false.
            var token = JsonSerializer.Deserialize<Token>(Base64Url.DecodeFromChars(text.AsSpan()), Format);
            // Partition is compared as a nullable: a token written with no partition only matches
            // a read with none. Missing Offsets or Ends refuse the token.
            if (token is null || token.Offsets is null || token.Ends is null || token.Topic != topic.Value || token.Partition != partition)
                return false;
            // Missing Rests, or a missing list for one partition, is read as no runs rather than a
            // refusal.
            start = ReadStart.Continue(token.Page, token.Backward, token.Offsets, token.Ends, (token.Rests ?? [])
                .ToDictionary(rest => rest.Key, rest => (IReadOnlyList<OffsetRun>)(rest.Value ?? [])));
            return true;
        }
        // A token we did not write is routine, since the token arrives in an argument: anything that does not decode to a position this pass can hold is a continuation the reader cannot be continued by.
        catch (Exception ex) when (ex is FormatException or JsonException or ArgumentException)
        {
            return false;
        }
    }

    private sealed record Token
    {
        public required string Topic { get; init; }
        public int? Partition { get; init; }
        public required int Page { get; init; }
        public required bool Backward { get; init; }
        public required Dictionary<int, long> Offsets { get; init; }
        public required Dictionary<int, long> Ends { get; init; }
        public required Dictionary<int, List<OffsetRun>> Rests { get; init; }
    }
}
