using System;
using System.Collections.Generic;
using System.Linq;

using BriroTor.Application.Topics;
using BriroTor.Contracts.Clusters;
using BriroTor.Domain.Clusters;

using Jalronor.Sdk.Domain;

namespace BriroTor.Application.Clusters;

/// <summary>
/// Maps cluster answers into their contract views, sharing the translations of use cases that
/// answer the same question - the cluster overview and its refusal.
/// </summary>
internal static class ClusterTranslation
{
    /// <summary>
    /// Maps <paramref name="overview"/> into the contract view that user interfaces render.
    /// </summary>
    /// <param name="overview">
    /// The overview of the connection's cluster.
    /// </param>
    /// <returns>
    /// The overview's contract view, with every broker's size unknown.
    /// </returns>
    public static ClusterView Viewed(ClusterOverview overview)
        => Viewed(overview, new Dictionary<int, BrokerUsage>());

    /// <summary>
    /// Maps <paramref name="overview"/> into the contract view that user interfaces render,
    /// carrying each broker's measured size from <paramref name="usages"/> - brokers the map does
    /// not name carry none.
    /// </summary>
    /// <param name="overview">
    /// The overview of the connection's cluster.
    /// </param>
    /// <param name="usages">
    /// Each measured broker's log-directory usage, by node id.
    /// </param>
    /// <returns>
    /// The overview's contract view.
    /// </returns>
    public static ClusterView Viewed(
        ClusterOverview overview,
        IReadOnlyDictionary<int, BrokerUsage> usages)
        => new()
        {
            ClusterId = overview.ClusterId,
            Brokers = [.. overview.Brokers.Select(broker => new BrokerView
            {
                Id = broker.Id,
                Host = broker.Host,
                Port = broker.Port,
                Rack = broker.Rack,
                Size = usages.GetValueOrDefault(broker.Id)?.Bytes,
                SizeShown = usages.GetValueOrDefault(broker.Id) is { } usage
                    ? SizeTranslation.Shown(usage.Bytes)
                    : null,
                DiskTotal = usages.GetValueOrDefault(broker.Id)?.DiskTotal,
                DiskFree = usages.GetValueOrDefault(broker.Id)?.DiskFree
            })],
            ControllerId = overview.ControllerId
        };

    /// <summary>
    /// Maps the cluster-access error <paramref name="error"/> into the contract refusal, its
    /// reason and detail - an SSH host whose key is unknown or changed also carries the host and
    /// the fingerprint it presented.
    /// </summary>
    /// <param name="error">
    /// The error of a cluster access that refused, one of the cluster refusal codes.
    /// </param>
    /// <returns>
    /// The contract refusal with <paramref name="error"/>'s reason and detail.
    /// </returns>
    public static ClusterRefusal Refusal(Error error)
    {
        // Each cluster refusal code maps to its own reason, and any other code throws rather than
        // falling back to Failed. A new refusal code must therefore be added here before any
        // access refuses with it. This includes protocol errors other than the two unsupported
        // codes, because ProtocolRefusal passes them straight through to this switch. The strings
        // must match the codes the accesses raise character for character, since nothing else ties
        // them together.
        var reason = error.Code switch
        {
            "garvotec.clusters.connection_missing" => ClusterRefusalReason.ConnectionMissing,
            "garvotec.clusters.unreachable" => ClusterRefusalReason.Unreachable,
            "garvotec.clusters.tls_failed" => ClusterRefusalReason.TlsFailed,
            "garvotec.clusters.tls_file_missing" => ClusterRefusalReason.TlsFileMissing,
            "garvotec.clusters.keytab_missing" => ClusterRefusalReason.KeytabMissing,
            "garvotec.clusters.kerberos_unavailable" => ClusterRefusalReason.KerberosUnavailable,
            "garvotec.clusters.secrets_missing" => ClusterRefusalReason.SecretsMissing,
            "garvotec.clusters.tunnel_needs_plaintext" => ClusterRefusalReason.TunnelNeedsPlaintext,
            "garvotec.clusters.ssh_unreachable" => ClusterRefusalReason.SshUnreachable,
            "garvotec.clusters.ssh_authentication_failed" => ClusterRefusalReason.SshAuthenticationFailed,
            "garvotec.clusters.ssh_forwarding_denied" => ClusterRefusalReason.SshForwardingDenied,
            "garvotec.clusters.ssh_host_unknown" => ClusterRefusalReason.SshHostUnknown,
            "garvotec.clusters.ssh_host_key_changed" => ClusterRefusalReason.SshHostKeyChanged,
            "garvotec.clusters.credentials_refused" => ClusterRefusalReason.CredentialsRefused,
            "garvotec.clusters.token_endpoint_unreachable" => ClusterRefusalReason.TokenEndpointUnreachable,
            "garvotec.clusters.timed_out" => ClusterRefusalReason.TimedOut,
            "garvotec.clusters.denied" => ClusterRefusalReason.Denied,
            "garvotec.clusters.failed" => ClusterRefusalReason.Failed,
            _ => throw new ArgumentOutOfRangeException(
                nameof(error), error.Code, "The error is not a refusal of a cluster.")
        };

        // HostKey is filled only for an unknown or changed SSH host key, and only when the error
        // names exactly two subjects, the host first and the fingerprint second. With any other
        // number of subjects the refusal still carries its reason and detail, and HostKey stays
        // null instead of throwing. The && joins the code pattern and the list pattern, and the
        // conditional applies to both together. For any other reason HostKey is always null, even
        // if the error names two subjects.
        return new()
        {
            Reason = reason,
            Detail = error.Message,
            HostKey = error.Code is "garvotec.clusters.ssh_host_unknown"
                or "garvotec.clusters.ssh_host_key_changed"
                && error.Subjects.ToList() is [var host, var fingerprint]
                    ? new() { Host = host, Fingerprint = fingerprint }
                    : null
        };
    }

    /// <summary>
    /// Maps the error a protocol call answered with into the contract refusal of the cluster
    /// access.
    /// </summary>
    /// <param name="error">
    /// The error of the protocol call that refused.
    /// </param>
    /// <returns>
    /// A failed refusal when the cluster supports none of the API versions or mechanisms this
    /// build speaks, otherwise the access's own refusal for <paramref name="error"/>.
    /// </returns>
    public static ClusterRefusal ProtocolRefusal(Error error)
        => error.Code is "garvotec.protocol.api_unsupported" or "garvotec.protocol.mechanism_unsupported"
            ? new() { Reason = ClusterRefusalReason.Failed, Detail = error.Message }
            : Refusal(error);
}
