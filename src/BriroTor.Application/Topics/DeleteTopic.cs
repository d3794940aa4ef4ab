using BriroTor.Application.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;
using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;

namespace BriroTor.Application.Topics
{
    /// <summary>
    /// Deletes a topic.
    /// </summary>
    /// <remarks>
    /// The handler asks the namespace whether the name may be deleted, before the cluster is asked
    /// anything: a name that is not valid, and an internal one that may not be deleted, are both
    /// a refusal, and neither is worth a question on the wire.
    /// </remarks>
    public sealed record DeleteTopic(System.Guid Id, string Name) : ICommand<DeleteTopicAnswer>;

    internal sealed class DeleteTopicHandler : ICommandHandler<DeleteTopic, DeleteTopicAnswer>
    {
        private readonly IKafkaClusterGateway _clusters;

        public DeleteTopicHandler(IKafkaClusterGateway clusters)
        {
            System.ArgumentNullException.ThrowIfNull(clusters);

            _clusters = clusters;
        }

        /// <summary>
        /// The name is parsed and checked for being internal before the cluster is called. Both
        /// refusals cost no round trip.
        /// </summary>
        public async System.Threading.Tasks.Task<DeleteTopicAnswer> HandleAsync(DeleteTopic command, System.Threading.CancellationToken cancellationToken)
        {
            System.ArgumentNullException.ThrowIfNull(command);

            if (!TopicName.TryParse(command.Name, out TopicName name, out Error error))
            {
                return DeleteTopicAnswer.Invalid(TopicTranslation.Refusal(error));
            }

            if (name.IsInternal)
            {
                return DeleteTopicAnswer.Invalid(TopicTranslation.Refusal(TopicErrors.Internal()));
            }

            // A null error means the cluster deleted the topic.
            error = (await _clusters.DeleteTopicAsync(new ConnectionId(command.Id), name, cancellationToken).ConfigureAwait(false)).Error;

            if (error is null)
            {
                return DeleteTopicAnswer.Done();
            }

            // Errors the topic translation claims are the caller's to fix. Every other error is
            // the cluster's refusal, kept apart so the two answers can be told apart.
            if (TopicTranslation.IsOfATopic(error))
            {
                return DeleteTopicAnswer.Invalid(TopicTranslation.Refusal(error));
            }

            return DeleteTopicAnswer.RefusedBy(ClusterTranslation.Refusal(error));
        }
    }
}
