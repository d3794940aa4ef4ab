using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;

using BriroTor.Application.Topics;
using BriroTor.Contracts.Clusters;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Clusters;

/// <summary>
/// Describes a recorded connection's cluster - the brokers it resolves to, which of them is the
/// controller and how each is told apart.
/// </summary>
/// <param name="Id">
/// The connection whose cluster to describe.
/// </param>
public sealed record DescribeCluster(Guid Id) : IQuery<DescribeClusterAnswer>;

/// <summary>
/// Describes the connection's cluster: resolves it through the gateway and answers its overview,
/// or refuses naming why.
/// </summary>
internal sealed class DescribeClusterHandler : IQueryHandler<DescribeCluster, DescribeClusterAnswer>
{
    private readonly IKafkaClusterGateway _clusters;
    private readonly IKafkaProtocol _protocol;

    public DescribeClusterHandler(IKafkaClusterGateway clusters, IKafkaProtocol protocol)
    {
        ArgumentNullException.ThrowIfNull(clusters);
        ArgumentNullException.ThrowIfNull(protocol);

        _clusters = clusters;
        _protocol = protocol;
    }

    public async Task<DescribeClusterAnswer> HandleAsync(DescribeCluster query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);

        // The query carries the raw Guid; the gateway and the protocol both take it wrapped as a
        // ConnectionId.
        var id = new ConnectionId(query.Id);
        var reach = await _clusters.DescribeAsync(id, cancellationToken).ConfigureAwait(false);

        // Every broker's size rides alongside the overview, but only when the cluster itself
        // answered: a refused reach has no overview to show sizes on, and a measurement that
        // brings back no brokers leaves every size unknown.
        if (reach.Overview is not { } overview)
        {
            // Only Refused builds a reach without an overview, so Result always holds an error
            // here.
            return DescribeClusterAnswer.Refused(ClusterTranslation.Refusal(reach.Result.Error));
        }

        // Asks only for the overview's own brokers, so the measured sizes key by the same node ids
        // the view lists.
        var usage = await _protocol.DescribeLogDirsAsync(
            id,
            [.. overview.Brokers.Select(broker => broker.Id)],
            null,
            cancellationToken).ConfigureAwait(false);

        var usages = usage.Brokers is { } brokers
            ? SizeTranslation.Usages(brokers)
            : new Dictionary<int, BrokerUsage>();

        // The measurement never turns the answer into a refusal; once the cluster was reached, the
        // overview is described with whatever sizes came back.
        return DescribeClusterAnswer.Described(ClusterTranslation.Viewed(overview, usages));
    }
}
