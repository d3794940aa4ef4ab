namespace BriroTor.Application.Clusters;

/// <summary>The route learned on first contact: the resolved connector used to reach the brokers.</summary>
public sealed record BrokerRoute
{
    /// <summary>
    /// Required, so a learned route always carries a connector.
    /// </summary>
    public required IBrokerConnector Connector { get; init; }
}
