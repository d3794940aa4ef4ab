using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics
{
    /// <summary>
    /// Cancels reassignments still under way.
    /// </summary>
    /// <remarks>
    /// A partition's reassignment is cancelled by asking for it with no replicas.
    /// </remarks>
    internal sealed class CancelReassignmentHandler : ICommandHandler<CancelReassignment, ReassignAnswer>
    {
        private readonly IKafkaProtocol _protocol;

        /// <summary>Initializes a new instance of the <see cref="CancelReassignmentHandler"/> class.</summary>
        /// <param name="protocol">The adapter speaking to the brokers.</param>
        public CancelReassignmentHandler(IKafkaProtocol protocol)
        {
            ArgumentNullException.ThrowIfNull(protocol);
            _protocol = protocol;
        }

        /// <inheritdoc/>
        public async Task<ReassignAnswer> HandleAsync(
            CancelReassignment command,
            CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(command);

            if (!TopicName.TryParse(command.Topic, out TopicName topic, out Error? rejection))
            {
                return ReassignAnswer.Invalid(TopicTranslation.Refusal(rejection!));
            }

            // An empty list answers at once with nothing done, without contacting the brokers.
            if (command.Partitions.Count == 0)
            {
                return ReassignAnswer.Done([]);
            }

            List<ReplicaChange> changes = [];

            // Each partition is sent once, in ascending order; for example [3, 1, 3] becomes 1
            // then 3. Null replicas is what asks the brokers to cancel that partition's
            // reassignment.
            changes.AddRange(
                from partition in command.Partitions.Distinct().Order()
                select new ReplicaChange { Topic = topic.Value, Partition = partition, Replicas = null });

            ReassignmentReport report = await _protocol
                .ReassignAsync(new ConnectionId(command.Id), changes, cancellationToken)
                .ConfigureAwait(false);

            return ReassignmentTranslation.Answer(report);
        }
    }
}
