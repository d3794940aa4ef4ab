namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>GET /v1/subscriptions — the subscriptions that exist for this customer.</summary>
public sealed record SubscriptionsResponse
{
    /// <summary>
    /// Starts empty when the payload omits the list, so the log shows a count of zero.
    /// </summary>
    public IReadOnlyList<SubscriptionResponse> Subscriptions { get; init; } = [];

    public override string ToString() =>
        $"{nameof(SubscriptionsResponse)} {{ {nameof(Subscriptions)} = {Subscriptions.Count} }}";
}
