/*
 * Validates a produce command and writes one message through the cluster gateway, answering with
 * the written record's place or a list of refusals. The topic name is checked first, then the
 * partition, key and value, and only a command passing both checks reaches the gateway.
 */
using Jalronor.Sdk.Application.Handlers;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Messages;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Messages;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Messages;

internal sealed class ProduceMessageHandler : ICommandHandler<ProduceMessage, ProduceMessageAnswer>
{
    private readonly IKafkaClusterGateway _clusters;

    public ProduceMessageHandler(IKafkaClusterGateway clusters)
    {
        ArgumentNullException.ThrowIfNull(clusters);
        _clusters = clusters;
    }

    public async Task<ProduceMessageAnswer> HandleAsync(ProduceMessage command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        if (!TopicName.TryParse(command.Topic, out var topic, out var nameError))
            return ProduceMessageAnswer.Refused([ProduceTranslation.Refusal(nameError)]);

        // Every error from message creation becomes its own refusal, so the caller sees all
        // failing fields at once.
        if (!OutgoingMessage.TryCreate(
                topic, command.Partitions, command.Partition, command.Key, command.Value,
                out var message, out var errors))
        {
            var refusals = new List<ProduceRefusal>();
            refusals.AddRange(errors.Select(ProduceTranslation.Refusal));

            return ProduceMessageAnswer.Refused(refusals);
        }

        var delivery = await _clusters.ProduceAsync(
            new ConnectionId(command.Id), message, cancellationToken).ConfigureAwait(false);

        // A delivery without a written record failed, so its single error is translated, and a
        // success echoes the parsed topic's value.
        return delivery.Written is { } written
            ? ProduceMessageAnswer.Done(new ProducedMessage
            {
                Topic = topic.Value,
                Partition = written.Partition,
                Offset = written.Offset,
                Timestamp = written.Timestamp,
            })
            : ProduceMessageAnswer.Refused([ProduceTranslation.Refusal(delivery.Result.Error!)]);
    }
}
