using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;
using Contract = BriroTor.Contracts.Topics.AddPartitionsAnswer;

namespace BriroTor.Application.Topics;

/// <summary>
///   Adds partitions to a topic. The current count of partitions is read from the cluster at this
///   moment, so that the increase is measured against the partitions the topic has now.
/// </summary>
public sealed record AddPartitions ( Guid Id, string Topic, int Total ) : ICommand<Contract>;

internal sealed class AddPartitionsHandler : ICommandHandler<AddPartitions, Contract>
{
   private readonly IKafkaClusterGateway _clusters;

   public AddPartitionsHandler ( IKafkaClusterGateway clusters )
   {
      ArgumentNullException.ThrowIfNull ( clusters );

      _clusters = clusters;
   }

   public async Task<Contract> HandleAsync ( AddPartitions command, CancellationToken cancellationToken )
   {
      ArgumentNullException.ThrowIfNull ( command );

      // A name that cannot be a topic is refused before the cluster is asked.
      if ( !TopicName.TryParse ( command.Topic, out var name, out var refusal ) )
         return Contract.Invalid ( TopicTranslation.Refusal ( refusal ) );

      // The internal topics are the cluster's own.
      if ( name.IsInternal ) return Contract.Invalid ( TopicTranslation.Refusal ( TopicErrors.Internal () ) );

      var connection = new ConnectionId ( command.Id );

      var listing = await _clusters.ListTopicsAsync ( connection, cancellationToken ).ConfigureAwait ( false );
      var listed = listing.Topics;

      // Without topics, the listing itself failed, and the refusal is the cluster's.
      if ( listed is null ) return Contract.RefusedBy ( ClusterTranslation.Refusal ( listing.Result.Error ) );

      // Names are compared exactly, including case.
      var current = listed.FirstOrDefault ( topic => string.Equals ( topic.Name, name.Value, StringComparison.Ordinal ) );

      // A topic missing from the listing is refused as gone.
      if ( current is null ) return Contract.Invalid ( TopicTranslation.Refusal ( TopicErrors.Gone ( string.Empty ) ) );

      // Total is checked against the count of partitions read just now, not one the caller held.
      if ( !PartitionIncrease.TryCreate ( name, current.Partitions, command.Total, out var increase,
                                          out var decree ) )
         return Contract.Invalid ( TopicTranslation.Refusal ( decree ) );

      // The count may change between the listing and this call. Any refusal from the cluster then
      // comes back as result.Error.
      var result = await _clusters.AddPartitionsAsync ( connection, increase.Topic, increase.Total,
                                                        cancellationToken ).ConfigureAwait ( false );

      if ( result.Error is null ) return Contract.Done ( increase.Total );

      // An error about the topic is refused as such; anything else is the cluster's.
      return TopicTranslation.IsOfATopic ( result.Error )
                ? Contract.Invalid ( TopicTranslation.Refusal ( result.Error ) )
                : Contract.RefusedBy ( ClusterTranslation.Refusal ( result.Error ) );
   }
}
