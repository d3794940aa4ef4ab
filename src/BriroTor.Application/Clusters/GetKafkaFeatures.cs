using System;
using System.Threading;
using System.Threading.Tasks;

using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;

using BriroTor.Contracts.Clusters;

namespace BriroTor.Application.Clusters;

/// <summary>
/// The Kafka features the workspace's connection modal should offer - whether Kerberos is
/// available, and whether by principal.
/// </summary>
public sealed record GetKafkaFeatures : IQuery<KafkaFeaturesView>;

/// <summary>
/// Answers what this application supports, as the host's capability probe reports it.
/// </summary>
internal sealed class GetKafkaFeaturesHandler : IQueryHandler<GetKafkaFeatures, KafkaFeaturesView>
{
    /// <summary>
    /// The probe is queried on every request and nothing is cached here, so each answer reflects
    /// what the probe reports at that moment.
    /// </summary>
    private readonly IKafkaFeatures _features;

    /// <summary>
    /// Initializes a new instance reading capabilities from <paramref name="features"/>.
    /// </summary>
    /// <param name="features">
    /// The host's probe of system capabilities.
    /// </param>
    public GetKafkaFeaturesHandler(IKafkaFeatures features) => _features = features;

    /// <inheritdoc />
    public Task<KafkaFeaturesView> HandleAsync(GetKafkaFeatures query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);

        // Completes synchronously through Task.FromResult, because reading the two flags needs no
        // awaiting.
        return Task.FromResult(new KafkaFeaturesView
        {
            Kerberos = _features.Kerberos,
            KerberosByPrincipal = _features.KerberosByPrincipal
        });
    }
}
