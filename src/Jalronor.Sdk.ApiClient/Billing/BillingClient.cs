/*
 * Adapts every billing call on the injected REST interface into the SDK's result types. Each
 * method checks its arguments, forwards them unchanged to the matching interface method, and
 * converts the response with AsResultAsync: typed for calls whose body is read, untyped for calls
 * that only report success or failure. ConfigureAwait(false) on every await keeps continuations
 * off the caller's context. SubscribeAsync is the only method that chains two requests. It
 * contracts first and then opens a checkout for the plan's product, so a refused checkout never
 * undoes the contract.
 */
using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Billing.Contracts;

namespace Jalronor.Sdk.ApiClient.Billing;

/// <summary>The gateway's billing client — a thin shim over <see cref="IBillingApi"/>, adapted from
/// REST response types (<c>IApiResponse</c>) onto the SDK's own <see cref="ApiResult{T}"/>.</summary>
internal sealed class BillingClient : IBillingClient
{
    /// <summary>
    /// The single REST collaborator. The constructor guarantees it is non-null, it is never
    /// reassigned, and all methods share it.
    /// </summary>
    private readonly IBillingApi _api;

    public BillingClient(IBillingApi api)
    {
        // Rejecting null here lets every method dereference _api without its own check.
        ArgumentNullException.ThrowIfNull(api);
        _api = api;
    }

    /// <summary>
    /// Only the request is passed through. The product and currency strings are not checked here,
    /// so empty values reach the API as given.
    /// </summary>
    public async Task<ApiResult<PlansResponse>> PlansAsync(string product, string currency, string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await _api.PlansAsync(product, currency, app, tenant, cancellationToken).AsResultAsync<PlansResponse>().ConfigureAwait(false);

    public async Task<ApiResult<PlansOnSaleResponse>> PlansOnSaleAsync(string product, string currency, CancellationToken cancellationToken) =>
        await _api.PlansOnSaleAsync(product, currency, cancellationToken).AsResultAsync<PlansOnSaleResponse>().ConfigureAwait(false);

    public async Task<ApiResult<PlanPricesResponse>> PricesAsync(string currency, DateTimeOffset? at, string? app, CancellationToken cancellationToken) =>
        await _api.PricesAsync(currency, at, app, cancellationToken).AsResultAsync<PlanPricesResponse>().ConfigureAwait(false);

    public async Task<ApiResult<PlanPriceHistoryResponse>> PriceHistoryAsync(string planId, string currency, string period, string? app, CancellationToken cancellationToken) =>
        await _api.PriceHistoryAsync(planId, currency, period, app, cancellationToken).AsResultAsync<PlanPriceHistoryResponse>().ConfigureAwait(false);

    /// <summary>
    /// The plan id is not checked here, unlike the product strings elsewhere. Only the request body
    /// must be non-null.
    /// </summary>
    public async Task<ApiResult<PlanPriceEntryResponse>> WritePriceAsync(string planId, WritePlanPriceRequest request, string? app, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        return await _api.WritePriceAsync(planId, request, app, cancellationToken).AsResultAsync<PlanPriceEntryResponse>().ConfigureAwait(false);
    }

    /// <summary>
    /// The effective date and app are optional and are forwarded as null when absent.
    /// </summary>
    public async Task<ApiResult<PlanPriceEntryResponse>> WithdrawPriceAsync(string planId, string currency, string period, string environment, DateTimeOffset? effectiveFrom, string? app, CancellationToken cancellationToken) =>
        await _api.WithdrawPriceAsync(planId, currency, period, environment, effectiveFrom, app, cancellationToken).AsResultAsync<PlanPriceEntryResponse>().ConfigureAwait(false);

    public async Task<ApiResult<BillingAccountResponse>> AccountAsync(string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await _api.AccountAsync(app, tenant, cancellationToken).AsResultAsync<BillingAccountResponse>().ConfigureAwait(false);

    /// <summary>
    /// A null request throws before any request is sent, rather than becoming a failed result.
    /// </summary>
    public async Task<ApiResult<BillingAccountResponse>> WriteAccountAsync(BillingAccountRequest request, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        return await _api.WriteAccountAsync(request, app, tenant, cancellationToken).AsResultAsync<BillingAccountResponse>().ConfigureAwait(false);
    }

    public async Task<ApiResult<SubscriptionsResponse>> SubscriptionsAsync(string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await _api.SubscriptionsAsync(app, tenant, cancellationToken).AsResultAsync<SubscriptionsResponse>().ConfigureAwait(false);

    /// <summary>
    /// Whitespace products are rejected with ArgumentException because the product selects which
    /// subscription is read.
    /// </summary>
    public async Task<ApiResult<SubscriptionResponse>> SubscriptionAsync(string product, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(product);
        return await _api.SubscriptionAsync(product, app, tenant, cancellationToken).AsResultAsync<SubscriptionResponse>().ConfigureAwait(false);
    }

    public async Task<ApiResult<SeatsResponse>> SeatsAsync(string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await _api.SeatsAsync(app, tenant, cancellationToken).AsResultAsync<SeatsResponse>().ConfigureAwait(false);

    /// <summary>
    /// Only returns a failure when contracting fails. A checkout problem becomes part of a
    /// successful result instead.
    /// </summary>
    public async Task<ApiResult<ContractedSubscription>> SubscribeAsync(SubscribeRequest request, Uri returnUrl, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        // The untyped conversion is used because only the outcome of contracting matters here. The
        // response body is not read.
        var contracted = await _api.SubscribeAsync(request, app, tenant, cancellationToken).AsResultAsync().ConfigureAwait(false);
        if (contracted.IsFailure)
        {
            // The contracting problem is carried over unchanged into the typed failure, so callers
            // see the API's own error.
            return ApiResult<ContractedSubscription>.Failure(contracted.Problem);
        }

        // Contracting reports `sale_missing` (or an adapter failure) in the body rather than as
        // a status-code failure, so the checkout step reports its refusal separately — the
        // contracted subscription still stands and is what we return.
        var checkout = await CheckoutAsync(ProductOf(request.PlanId), returnUrl, app, tenant, cancellationToken).ConfigureAwait(false);
        // The checkout result's Value and Problem are placed side by side as they are. A plan id
        // of "docs.pro.monthly" checks out product "docs", and whatever that step returns is
        // wrapped in Success.
        return ApiResult<ContractedSubscription>.Success(
            new ContractedSubscription { Checkout = checkout.Value, CheckoutRefusal = checkout.Problem });
    }

    public async Task<ApiResult<CheckoutResponse>> CheckoutAsync(string product, Uri returnUrl, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        // This guard also covers SubscribeAsync. A plan id that is null or starts with a dot gives
        // ProductOf an empty segment, so the call throws ArgumentException after the contract
        // already exists.
        ArgumentException.ThrowIfNullOrWhiteSpace(product);
        // The return address is sent as its absolute string form, not as a Uri.
        return await _api.CheckoutAsync(product, Written(returnUrl), app, tenant, cancellationToken).AsResultAsync<CheckoutResponse>().ConfigureAwait(false);
    }

    /// <summary>
    /// A cancel has no body worth returning, so the untyped result carries only success or the
    /// problem.
    /// </summary>
    public async Task<ApiResult> CancelAsync(string product, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(product);
        return await _api.CancelAsync(product, app, tenant, cancellationToken).AsResultAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Both the product and the change body are checked before sending. Either check throws rather
    /// than returning a failed result.
    /// </summary>
    public async Task<ApiResult> ChangePlanAsync(string product, ChangePlanRequest request, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(product);
        ArgumentNullException.ThrowIfNull(request);
        return await _api.ChangePlanAsync(product, request, app, tenant, cancellationToken).AsResultAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// The guards follow the same order as ChangePlanAsync: product first, then request.
    /// </summary>
    public async Task<ApiResult> ChangeSeatsAsync(string product, ChangeSeatsRequest request, string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(product);
        ArgumentNullException.ThrowIfNull(request);
        return await _api.ChangeSeatsAsync(product, request, app, tenant, cancellationToken).AsResultAsync().ConfigureAwait(false);
    }

    public async Task<ApiResult<PaymentMethodResponse>> PaymentMethodAsync(string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await _api.PaymentMethodAsync(app, tenant, cancellationToken).AsResultAsync<PaymentMethodResponse>().ConfigureAwait(false);

    /// <summary>
    /// This shares Written with CheckoutAsync, so both send the return address in the same absolute
    /// form.
    /// </summary>
    public async Task<ApiResult<PaymentMethodSessionResponse>> ChangePaymentMethodAsync(Uri returnUrl, string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await _api.ChangePaymentMethodAsync(Written(returnUrl), app, tenant, cancellationToken).AsResultAsync<PaymentMethodSessionResponse>().ConfigureAwait(false);

    /// <summary>
    /// The paging values are optional and forwarded untouched. Null leaves the page and size to the
    /// API.
    /// </summary>
    public async Task<ApiResult<InvoicesResponse>> InvoicesAsync(int? page, int? size, string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await _api.InvoicesAsync(page, size, app, tenant, cancellationToken).AsResultAsync<InvoicesResponse>().ConfigureAwait(false);

    public async Task<ApiResult<InvoiceResponse>> InvoiceAsync(Guid invoiceId, string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await _api.InvoiceAsync(invoiceId, app, tenant, cancellationToken).AsResultAsync<InvoiceResponse>().ConfigureAwait(false);

    /// <summary>
    /// The retry returns the invoice in the same response type as InvoiceAsync, so callers can
    /// treat both alike.
    /// </summary>
    public async Task<ApiResult<InvoiceResponse>> RetryInvoiceAsync(Guid invoiceId, string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await _api.RetryInvoiceAsync(invoiceId, app, tenant, cancellationToken).AsResultAsync<InvoiceResponse>().ConfigureAwait(false);

    /// <summary>
    /// A null Uri yields null instead of throwing. A relative Uri makes AbsoluteUri throw
    /// InvalidOperationException, so callers must pass an absolute address.
    /// </summary>
    private static string? Written(Uri returnUrl) => returnUrl?.AbsoluteUri;

    /// <summary>The consumer product of a plan id (<c>"product.tier.cycle"</c>) — the leading segment.</summary>
    private static string ProductOf(string planId) =>
        (planId ?? string.Empty).Split('.')[0];
}
