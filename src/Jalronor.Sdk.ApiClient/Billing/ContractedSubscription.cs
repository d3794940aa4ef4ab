using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Billing.Contracts;

namespace Jalronor.Sdk.ApiClient.Billing;

/// <summary>
/// The combined result of contracting a subscription and opening its checkout session — the SDK
/// operation behind the tenant web's "Suscribirme" action. Contracting is required to succeed;
/// the checkout step can be refused independently (a due first payment with no consumer price
/// carries no destination and is reported in the body), in which case
/// <see cref="Checkout"/> is null and <see cref="CheckoutRefusal"/> carries the refusal — the
/// contracted subscription still stands.
/// </summary>
public sealed record ContractedSubscription
{
    /// <summary>The created session's destination, or null if checkout was refused or failed.</summary>
    public CheckoutResponse? Checkout { get; init; }

    /// <summary>Why checkout was refused or failed; null when <see cref="Checkout"/> carries the
    /// destination. Never a failure of the operation itself.</summary>
    public ApiProblem? CheckoutRefusal { get; init; }

    /// <summary>
    /// Prints only the refusal code; the checkout destination is never included. When checkout
    /// succeeded, CheckoutRefusal is null and the code prints as empty.
    /// </summary>
    public override string ToString() =>
        $"{nameof(ContractedSubscription)} {{ {nameof(CheckoutRefusal)} = {CheckoutRefusal?.Code} }}";
}
