/*
 * Answers a query for one stored record by checking the topic name, then asking the cluster
 * gateway for the record at the given connection, topic, partition and offset, and mapping the
 * domain message into the contract's view. Both a bad name and a failed lookup end as the same
 * refusal shape.
 */
using Jalronor.Sdk.Application.Handlers;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Messages;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Messages;
using BriroTor.Domain.Topics;
using System.Globalization;

namespace BriroTor.Application.Messages;

internal sealed class GetMessageHandler : IQueryHandler<GetMessage, MessageAnswer>
{
    private readonly IKafkaClusterGateway _clusters;

    public GetMessageHandler(IKafkaClusterGateway clusters)
    {
        ArgumentNullException.ThrowIfNull(clusters);
        _clusters = clusters;
    }

    public async Task<MessageAnswer> HandleAsync(GetMessage query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);

        // An unparseable topic name is refused here, so the gateway is never called with it.
        if (!TopicName.TryParse(query.Topic, out var topic, out var nameError))
            return Refused(nameError);

        var message = await _clusters.GetMessageAsync(
            new ConnectionId(query.Id),
            new MessageAddress { Topic = topic, Partition = query.Partition, Offset = query.Offset },
            cancellationToken).ConfigureAwait(false);

        // MessageLookup leaves Message null only when its Result failed, so the other arm can read
        // Error without a null check.
        return message.Message is { } found
            ? MessageAnswer.Found(Viewed(found))
            : Refused(message.Result.Error!);
    }

    /// <summary>
    /// Both refusal paths pass through here, so each carries a reason derived from the error and
    /// the error's own message as detail.
    /// </summary>
    private static MessageAnswer Refused(Jalronor.Sdk.Domain.Error error) =>
        MessageAnswer.Refused(new MessageRefusal { Reason = ReadStartText.Reason(error), Detail = error.Message });

    /// <summary>
    /// Unlisted timestamp kinds show as Unavailable, and each size keeps both its raw byte count
    /// and a text form formatted in the current culture.
    /// </summary>
    private static MessageDetail Viewed(WholeMessage message) => new()
    {
        Partition = message.Partition,
        Offset = message.Offset,
        Timestamp = message.Timestamp,
        TimestampKind = message.TimestampKind switch
        {
            TimestampKind.Created => MessageTimestampKind.Created,
            TimestampKind.Logged => MessageTimestampKind.Logged,
            _ => MessageTimestampKind.Unavailable,
        },
        Key = Viewed(message.Key),
        Headers = [.. message.Headers.Select(header => new HeaderView { Name = header.Name, Value = Viewed(header.Value) })],
        Value = Viewed(message.Value),
        Size = message.Size.Bytes,
        SizeShown = message.Size.ToString(CultureInfo.CurrentCulture),
    };

    /// <summary>
    /// Any body kind not listed here shows as Null.
    /// </summary>
    private static BodyView Viewed(MessageBody body) => new()
    {
        Kind = body.Kind switch
        {
            BodyKind.Text => BodyViewKind.Text,
            BodyKind.Binary => BodyViewKind.Binary,
            BodyKind.Json => BodyViewKind.Json,
            BodyKind.Empty => BodyViewKind.Empty,
            _ => BodyViewKind.Null,
        },
        Text = body.Text,
        Size = body.Size.Bytes,
        SizeShown = body.Size.ToString(CultureInfo.CurrentCulture),
        Cut = body.Cut,
    };
}
