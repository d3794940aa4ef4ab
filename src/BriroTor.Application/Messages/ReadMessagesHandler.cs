using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Messages;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Messages;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Messages;

internal sealed class ReadMessagesHandler : IQueryHandler<ReadMessages, MessagesAnswer>
{
    private readonly IKafkaClusterGateway _clusters;

    public ReadMessagesHandler(IKafkaClusterGateway clusters)
    {
        ArgumentNullException.ThrowIfNull(clusters);
        _clusters = clusters;
    }

    // The start is checked before the broker is asked anything, because what the reader was told is the controls' business and a start already known to be wrong is not worth a connection.
    public async Task<MessagesAnswer> HandleAsync(ReadMessages query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);
        // The topic is checked before the limit, so a bad topic is the refusal reported even when
        // both are wrong.
        if (!TopicName.TryParse(query.Topic, out var topic, out var error))
            return Refused(error);
        // The limit must be one of the listed values exactly; a positive number outside the list
        // is still refused.
        if (!ReadRequest.Limits.Contains(query.Limit))
            return Refused(MessageErrors.LimitInvalid());

        ReadStart start;
        // With a continuation, From and Value are ignored. The token alone gives the start, and it
        // only counts for the same topic and partition filter.
        if (query.Continue is null)
        {
            if (!ReadStartText.TryRead(query.From, query.Value, out start, out error))
                return Refused(error);
        }
        else if (!ReadContinuation.TryRead(query.Continue, topic, query.Partition, out start))
        {
            return Refused(MessageErrors.ContinuationInvalid());
        }

        var read = await _clusters.ReadMessagesAsync(new ConnectionId(query.Id), new ReadRequest
        {
            Topic = topic,
            Partition = query.Partition,
            Start = start,
            Limit = query.Limit,
        }, cancellationToken).ConfigureAwait(false);

        // Only a reading that brought no page back is a refusal; a page that did come back is shown.
        if (read.Messages is not { } page)
            return Refused(read.Result.Error);

        // No Next means this was the last page, and the answer carries a null continuation.
        var continuation = page.Next is { } next ? ReadContinuation.Write(next, topic, query.Partition) : null;

        // start.Page numbers the page being returned, not the one the continuation leads to.
        return MessagesAnswer.Read([.. page.Messages.Select(Viewed)], page.LimitReached, start.Page, continuation);
    }

    /// <summary>
    /// The refusal reason comes from the error's code, so an error with an unlisted code shows as
    /// unavailable.
    /// </summary>
    private static MessagesAnswer Refused(Error error) => MessagesAnswer.Refused(new MessageRefusal
    {
        Reason = ReadStartText.Reason(error),
        Detail = error.Message,
    });

    /// <summary>
    /// Timestamp kinds this mapping does not list are shown as Unavailable.
    /// </summary>
    private static MessageRow Viewed(Message message) => new()
    {
        Partition = message.Partition,
        Offset = message.Offset,
        Timestamp = message.Timestamp,
        TimestampKind = message.TimestampKind switch
        {
            Domain.Messages.TimestampKind.Created => Contracts.Messages.MessageTimestampKind.Created,
            Domain.Messages.TimestampKind.Logged => Contracts.Messages.MessageTimestampKind.Logged,
            _ => Contracts.Messages.MessageTimestampKind.Unavailable,
        },
        Key = Viewed(message.Key),
        Value = Viewed(message.Value),
        Size = message.Size.Bytes,
        // Formatted where the record is read, because a byte count is still a number and a number either wants a culture to be written with or it will not survive the trip to the screen.
        SizeShown = message.Size.ToString(System.Globalization.CultureInfo.CurrentCulture),
    };

    /// <summary>
    /// Payload kinds this mapping does not list are shown as Binary.
    /// </summary>
    private static PayloadView Viewed(MessagePayload payload) => new()
    {
        Kind = payload.Kind switch
        {
            PayloadKind.Null => PayloadViewKind.Null,
            PayloadKind.Text => PayloadViewKind.Text,
            PayloadKind.Empty => PayloadViewKind.Empty,
            _ => PayloadViewKind.Binary,
        },
        Summary = payload.Summary,
    };
}
