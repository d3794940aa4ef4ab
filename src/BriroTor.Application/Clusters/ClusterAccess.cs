using BriroTor.Domain.Connections;

namespace BriroTor.Application.Clusters;

/// <summary>What one cluster knows about its reachability: where it lives, how it secures itself, and —
/// once learned — how its brokers are reached. The bootstrap list is the only fixed part; the route
/// is a cache of what the cluster itself revealed.</summary>
public sealed record ClusterAccess
{
    public required BootstrapServers Servers { get; init; }

    public required ConnectionSecurity Security { get; init; }

    public string? Password { get; init; }

    public string? KeyPassword { get; init; }

    public string? ClientSecret { get; init; }

    /// <summary>The resolved route to the brokers — populated by first contact.</summary>
    public BrokerRoute? Route { get; init; }

    /// <summary>
    /// Replaces the record's generated ToString, which would print every property; Password,
    /// KeyPassword and ClientSecret are left out, and the route appears only as present or absent.
    /// </summary>
    public override string ToString() =>
        $"{nameof(ClusterAccess)} {{ {nameof(Servers)} = {Servers}, Protocol = {Security.Protocol}, " +
        $"Mechanism = {Security.Mechanism}, Username = {Security.Username}, Tls = {Security.Tls}, " +
        $"OAuth = {Security.OAuth}, AwsIam = {Security.AwsIam}, Kerberos = {Security.Kerberos}, " +
        $"Routed = {Route is not null} }}";
}
