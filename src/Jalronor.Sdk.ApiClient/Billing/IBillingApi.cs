/*
 * Declares the billing routes for Refit, grouped into pricing, the billing account, subscriptions
 * and seats, payment method and invoices. Parameters not bound to the path, a body or a header go
 * into the query string, so product, currency, period, page and similar filters travel in the URL.
 * Calls that carry no response content return the non-generic IApiResponse, leaving only the
 * status to check.
 */
using Jalronor.Sdk.Billing.Contracts;
using Refit;

namespace Jalronor.Sdk.ApiClient.Billing;

/// <summary>
/// Refit declaration of the billing endpoints. The app travels in the
/// "X-Jalronor-App" header and the tenant, when present, in the
/// "X-Jalronor-Tenant" header.
/// </summary>
internal interface IBillingApi
{
    // --- catalogue & pricing ---

    [Get("./plans")]
    Task<IApiResponse<PlansResponse>> PlansAsync(
        string? product = null, string? currency = null,
        [Header("X-Jalronor-App")] string? app = null, [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the other catalogue routes, plans on sale sends neither the app nor the tenant
    /// header, only the product and currency filters.
    /// </summary>
    [Get("./plans/on-sale")]
    Task<IApiResponse<PlansOnSaleResponse>> PlansOnSaleAsync(
        string? product = null, string? currency = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Prices carry the app header but no tenant header; at, when given, is sent as a query value.
    /// </summary>
    [Get("./prices")]
    Task<IApiResponse<PlanPricesResponse>> PricesAsync(
        string? currency = null, DateTimeOffset? at = null, [Header("X-Jalronor-App")] string? app = null,
        CancellationToken cancellationToken = default);

    [Get("./prices/{planId}/history")]
    Task<IApiResponse<PlanPriceHistoryResponse>> PriceHistoryAsync(
        string planId, string? currency = null, string? period = null,
        [Header("X-Jalronor-App")] string? app = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// A price entry is written with its details in the JSON body, whereas withdrawing one below
    /// names the entry through query values instead.
    /// </summary>
    [Post("./prices/{planId}")]
    Task<IApiResponse<PlanPriceEntryResponse>> WritePriceAsync(
        string planId, [Body] WritePlanPriceRequest request, [Header("X-Jalronor-App")] string? app = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The entry to withdraw is picked by planId in the path plus currency, period, environment and
    /// effectiveFrom in the query, all of them optional.
    /// </summary>
    [Delete("./prices/{planId}")]
    Task<IApiResponse<PlanPriceEntryResponse>> WithdrawPriceAsync(
        string planId, string? currency = null, string? period = null, string? environment = null,
        DateTimeOffset? effectiveFrom = null, [Header("X-Jalronor-App")] string? app = null,
        CancellationToken cancellationToken = default);

    // --- billing account ---

    [Get("./account")]
    Task<IApiResponse<BillingAccountResponse>> AccountAsync(
        [Header("X-Jalronor-App")] string? app = null, [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Reading and writing the account share the ./account path and are told apart only by GET and
    /// POST.
    /// </summary>
    [Post("./account")]
    Task<IApiResponse<BillingAccountResponse>> WriteAccountAsync(
        [Body] BillingAccountRequest request, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null, CancellationToken cancellationToken = default);

    // --- subscriptions ---

    [Get("./subscriptions")]
    Task<IApiResponse<SubscriptionsResponse>> SubscriptionsAsync(
        [Header("X-Jalronor-App")] string? app = null, [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The content type is nullable, so a successful call may still hand back no subscription for
    /// the product.
    /// </summary>
    [Get("./subscriptions/{product}")]
    Task<IApiResponse<SubscriptionResponse?>> SubscriptionAsync(
        string product, [Header("X-Jalronor-App")] string? app = null, [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    [Get("./seats")]
    Task<IApiResponse<SeatsResponse>> SeatsAsync(
        [Header("X-Jalronor-App")] string? app = null, [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// No content type is declared, so the outcome is read from the status alone.
    /// </summary>
    [Post("./subscription")]
    Task<IApiResponse> SubscribeAsync(
        [Body] SubscribeRequest request, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Checkout is a POST with no body; returnUrl goes in the query string and the response carries
    /// the checkout details.
    /// </summary>
    [Post("./subscriptions/{product}/checkout")]
    Task<IApiResponse<CheckoutResponse>> CheckoutAsync(
        string product, string? returnUrl = null, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Cancel, plan change and seat change all return bare IApiResponse, so only the status tells
    /// whether they went through.
    /// </summary>
    [Post("./subscriptions/{product}/cancel")]
    Task<IApiResponse> CancelAsync(
        string product, [Header("X-Jalronor-App")] string? app = null, [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    [Post("./subscriptions/{product}/plan")]
    Task<IApiResponse> ChangePlanAsync(
        string product, [Body] ChangePlanRequest request, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null, CancellationToken cancellationToken = default);

    [Post("./subscriptions/{product}/seats")]
    Task<IApiResponse> ChangeSeatsAsync(
        string product, [Body] ChangeSeatsRequest request, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null, CancellationToken cancellationToken = default);

    [Get("./payment-method")]
    Task<IApiResponse<PaymentMethodResponse>> PaymentMethodAsync(
        [Header("X-Jalronor-App")] string? app = null, [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Same path as the read above; POST asks for a payment method session, passing returnUrl as a
    /// query value rather than a body.
    /// </summary>
    [Post("./payment-method")]
    Task<IApiResponse<PaymentMethodSessionResponse>> ChangePaymentMethodAsync(
        string? returnUrl = null, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null, CancellationToken cancellationToken = default);

    // --- invoice records ---

    [Get("./invoices")]
    Task<IApiResponse<InvoicesResponse>> InvoicesAsync(
        int? page = null, int? size = null, [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// The Guid id is written into the path; the retry route below takes the same id and returns an
    /// InvoiceResponse.
    /// </summary>
    [Get("./invoices/{id}")]
    Task<IApiResponse<InvoiceResponse>> InvoiceAsync(
        Guid id, [Header("X-Jalronor-App")] string? app = null, [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    [Post("./invoices/{id}/retry")]
    Task<IApiResponse<InvoiceResponse>> RetryInvoiceAsync(
        Guid id, [Header("X-Jalronor-App")] string? app = null, [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);
}
