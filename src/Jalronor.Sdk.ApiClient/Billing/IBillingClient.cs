namespace Jalronor.Sdk.ApiClient.Billing;

using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Billing.Contracts;

/// <summary>A billing operation's outcome, failure an opened resilience wrapped.</summary>
public interface IBillingClient
{
    /// <summary>The two moments of one environment's plan catalogue.</summary>
    /// <param name="product">The product behind the catalogue, or none for the operator's own.</param>
    /// <param name="currency">The ISO currency billed and shown in; the tenant's own, or the default.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The plans now and the catalogue as it stands a change overrun (a moment after).</returns>
    /// <remarks>The one catalogue both projections read: plans with no price and none scheduled to
    /// arrive are withheld. What they're worth the "prices" projection names, at any instant;
    /// from here, in the currency asked. A gateway lists both of the tenant's environments; each
    /// grouping is one environment's current catalogue read from the recorded history.</remarks>
    Task<ApiResult<PlansResponse>> PlansAsync(string? product, string currency, string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>The plans on sale for a product, in one currency.</summary>
    /// <param name="product">The product whose plans are read, or none for the operator's own.</param>
    /// <param name="currency">The ISO currency the plans are shown in.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The plans on sale.</returns>
    Task<ApiResult<PlansOnSaleResponse>> PlansOnSaleAsync(string? product, string currency, CancellationToken cancellationToken);

    /// <summary>Every plan's price, as of the instant asked; the moment identifies the reading.</summary>
    /// <param name="currency">The ISO currency billed and shown in; the tenant's own, or the default.</param>
    /// <param name="at">The instant the reading is of; now when omitted.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>Who the prices are billed in own, their environment their source the history behind them.</returns>
    /// <remarks>The instant has no catalogue row of its own, so two prices for one plan, currency and period are one
    /// the recorded reigning at it. Take care over `currency`: the same instant reads differently in another.</remarks>
    Task<ApiResult<PlanPricesResponse>> PricesAsync(string currency, DateTimeOffset? at, string? app, CancellationToken cancellationToken);

    /// <summary>Every price there is and was for a plan, in one currency and cadence, in its order.</summary>
    /// <param name="planId">The plan whose history is read.</param>
    /// <param name="currency">The ISO currency whose history is read.</param>
    /// <param name="period">The cadence whose history is read: annual or monthly; monthly when omitted.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>Who the plan's history is billed in, its source the reign behind each price.</returns>
    /// <remarks>A price still to come shows with the moment it arrives; the reigning one progresses at read time to its
    /// end. Order and interval are re-derived; other currencies are not returned.</remarks>
    Task<ApiResult<PlanPriceHistoryResponse>> PriceHistoryAsync(string planId, string currency, string period, string? app, CancellationToken cancellationToken);

    /// <summary>Records, as its own authored row, a plan's price for one environment, currency and cadence.</summary>
    /// <param name="planId">The plan the price is for.</param>
    /// <param name="request">The amount, and when it takes hold (unset: now).</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The row the service wrote.</returns>
    Task<ApiResult<PlanPriceEntryResponse>> WritePriceAsync(string planId, WritePlanPriceRequest request, string? app, CancellationToken cancellationToken);

    /// <summary>Withdraws a plan's price reign for one environment, currency and cadence, from the moment asked.</summary>
    /// <param name="planId">The plan whose price is withdrawn.</param>
    /// <param name="currency">The ISO currency whose price for the plan is withdrawn.</param>
    /// <param name="period">The cadence whose price for the plan is withdrawn: annual or monthly; monthly when omitted.</param>
    /// <param name="environment">The environment whose price is withdrawn: test or live; the product's own when omitted.</param>
    /// <param name="effectiveFrom">When the withdrawal is effective: now when unset; the service's floor is now.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The catalogue entry the service wrote, present once it takes effect.</returns>
    Task<ApiResult<PlanPriceEntryResponse>> WithdrawPriceAsync(string planId, string currency, string period, string? environment, DateTimeOffset? effectiveFrom, string? app, CancellationToken cancellationToken);

    /// <summary>The acting organisation's billing account, as it stands.</summary>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The record, a default one written in its currency when none was yet: environment, currency, stamp (unclaimed: none).</returns>
    Task<ApiResult<BillingAccountResponse>> AccountAsync(string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>Records the acting organisation's billing account — its currency, written in that environment.</summary>
    /// <param name="request">The environment and currency the record carries.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The record the service wrote; its currency never changes once the account exists.</returns>
    /// <remarks>Re-recording the environment's or the same currency is a harmless no-op; a different one is the service's
    /// refusal.</remarks>
    Task<ApiResult<BillingAccountResponse>> WriteAccountAsync(BillingAccountRequest request, string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>Every contracted subscription the acting organisation has ever had in its environment, cancelled ones included.</summary>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <remarks>A gateway lists both of the tenant's environments; each grouping is one environment's composite,
    /// even with nothing recorded (sold plans with no contract yet, so seat counts but no product package).</remarks>
    Task<ApiResult<SubscriptionsResponse>> SubscriptionsAsync(string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>The acting organisation's current subscription to a product, in its environment, as it stands.</summary>
    /// <param name="product">The product the subscription is to (case-insensitive).</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The subscription, or NotFound outside the environment (no subscription, cancelled takes precedence; a product never of that environment).</returns>
    Task<ApiResult<SubscriptionResponse>> SubscriptionAsync(string product, string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>The acting organisation's purchased seats, in its environment, as they stand.</summary>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The purchased and the remaining (purchased minus every seat-priced grant), which may be negative.</returns>
    Task<ApiResult<SeatsResponse>> SeatsAsync(string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>Pays the operator choosing a paid subscribe to a plan takes before answering.</summary>
    /// <param name="request">The product and the plan's period, and the operator's tax id (presence of keepsake).</param>
    /// <param name="returnUrl">The journey's return address; the origin the operator's answer is taken to reach (must be same).</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>What the subscribe resolves to.</returns>
    Task<ApiResult<ContractedSubscription>> SubscribeAsync(SubscribeRequest request, Uri returnUrl, string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>Opens a payment link for the operator's chosen subscribe to complete its payment.</summary>
    /// <param name="product">The product the subscribe moves to, in the plan paused for the operator to pay.</param>
    /// <param name="returnUrl">The journey's return address; the origin the operator's payment answer is taken to reach.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The link where to pay and the instant it lapses: the same one a repeat asks while it still stands.</returns>
    Task<ApiResult<CheckoutResponse>> CheckoutAsync(string product, Uri returnUrl, string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>Cancels the acting organisation's subscription to a product, in its environment.</summary>
    /// <param name="product">The product to cancel (case-insensitive).</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The result (outcomes not starting a cancellation: outside the environment, or cancelled takes precedence).</returns>
    Task<ApiResult> CancelAsync(string product, string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>Changes the acting organisation's subscription to a product to another plan, in its environment.</summary>
    /// <param name="product">The subscribed product (case-insensitive).</param>
    /// <param name="request">The plan to change to.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The result.</returns>
    Task<ApiResult> ChangePlanAsync(string product, ChangePlanRequest request, string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>Changes the acting organisation's purchased seats, and revises the subscription to the result.</summary>
    /// <param name="product">The subscribed product (case-insensitive).</param>
    /// <param name="request">The seat count to set.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The result.</returns>
    Task<ApiResult> ChangeSeatsAsync(string product, ChangeSeatsRequest request, string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>Opens a payment-method-setup session for the acting organisation's use in its own environment.</summary>
    /// <param name="returnUrl">The journey's return address; the origin the operator's answer is taken to reach (must be same).</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>What the session resolves to.</returns>
    Task<ApiResult<PaymentMethodSessionResponse>> ChangePaymentMethodAsync(Uri returnUrl, string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>The acting organisation's payment method on file, in its environment.</summary>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    Task<ApiResult<PaymentMethodResponse>> PaymentMethodAsync(string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>A page of the acting organisation's invoices, in its environment, newest first.</summary>
    /// <param name="page">The 1-based page; the first when omitted.</param>
    /// <param name="size">The page size; the service's default when omitted, its maximum above.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The ordered page; an empty page is an organisation with nothing billed yet.</returns>
    Task<ApiResult<InvoicesResponse>> InvoicesAsync(int? page, int? size, string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>An invoice of the acting organisation's, as it stands when read.</summary>
    /// <param name="invoiceId">The invoice.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The invoice, lines and charges.</returns>
    Task<ApiResult<InvoiceResponse>> InvoiceAsync(Guid invoiceId, string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>Attempts the acting organisation's collection on an uncollectible invoice again.</summary>
    /// <param name="invoiceId">The invoice to retry.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="tenant">The organisation acted on behalf of, or none for its own.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The invoice as it stands after the attempt.</returns>
    Task<ApiResult<InvoiceResponse>> RetryInvoiceAsync(Guid invoiceId, string? app, Guid? tenant, CancellationToken cancellationToken);

    /// <summary>The operator's own plan catalogue, for the given app and tenant.</summary>
    public Task<ApiResult<PlansResponse>> PlansAsync(string currency, string? app, Guid? tenant, CancellationToken cancellationToken) => PlansAsync(null, currency, app, tenant, cancellationToken);

    /// <summary>The operator's own plans on sale, in one currency.</summary>
    public Task<ApiResult<PlansOnSaleResponse>> PlansOnSaleAsync(string currency, CancellationToken cancellationToken) => PlansOnSaleAsync(null, currency, cancellationToken);

    /// <summary>The operator's own plan catalogue, for the acting organisation itself.</summary>
    public Task<ApiResult<PlansResponse>> PlansAsync(string currency, string? app, CancellationToken cancellationToken) => PlansAsync(currency, app, null, cancellationToken);

    /// <summary>The operator's own plan catalogue, with no app set.</summary>
    public Task<ApiResult<PlansResponse>> PlansAsync(string currency, CancellationToken cancellationToken) => PlansAsync(currency, (string?)null, cancellationToken);

    /// <summary>Every plan's price, as of the instant asked, with no app set.</summary>
    public Task<ApiResult<PlanPricesResponse>> PricesAsync(string currency, DateTimeOffset? at, CancellationToken cancellationToken) => PricesAsync(currency, at, null, cancellationToken);

    /// <summary>Every price there is and was for a plan, with no app set.</summary>
    public Task<ApiResult<PlanPriceHistoryResponse>> PriceHistoryAsync(string planId, string currency, string period, CancellationToken cancellationToken) => PriceHistoryAsync(planId, currency, period, null, cancellationToken);

    /// <summary>Records a plan's price, with no app set.</summary>
    public Task<ApiResult<PlanPriceEntryResponse>> WritePriceAsync(string planId, WritePlanPriceRequest request, CancellationToken cancellationToken) => WritePriceAsync(planId, request, null, cancellationToken);

    /// <summary>Withdraws a plan's price now, in the product's own environment, with no app set.</summary>
    public Task<ApiResult<PlanPriceEntryResponse>> WithdrawPriceAsync(string planId, string currency, string period, CancellationToken cancellationToken) => WithdrawPriceAsync(planId, currency, period, null, null, null, cancellationToken);

    /// <summary>The acting organisation's own billing account.</summary>
    public Task<ApiResult<BillingAccountResponse>> AccountAsync(string? app, CancellationToken cancellationToken) => AccountAsync(app, null, cancellationToken);

    /// <summary>The acting organisation's own billing account, with no app set.</summary>
    public Task<ApiResult<BillingAccountResponse>> AccountAsync(CancellationToken cancellationToken) => AccountAsync((string?)null, cancellationToken);

    /// <summary>Records the acting organisation's own billing account.</summary>
    public Task<ApiResult<BillingAccountResponse>> WriteAccountAsync(BillingAccountRequest request, string? app, CancellationToken cancellationToken) => WriteAccountAsync(request, app, null, cancellationToken);

    /// <summary>Records the acting organisation's own billing account, with no app set.</summary>
    public Task<ApiResult<BillingAccountResponse>> WriteAccountAsync(BillingAccountRequest request, CancellationToken cancellationToken) => WriteAccountAsync(request, (string?)null, cancellationToken);

    /// <summary>Every subscription of the acting organisation itself.</summary>
    public Task<ApiResult<SubscriptionsResponse>> SubscriptionsAsync(string? app, CancellationToken cancellationToken) => SubscriptionsAsync(app, null, cancellationToken);

    /// <summary>Every subscription of the acting organisation itself, with no app set.</summary>
    public Task<ApiResult<SubscriptionsResponse>> SubscriptionsAsync(CancellationToken cancellationToken) => SubscriptionsAsync((string?)null, cancellationToken);

    /// <summary>The acting organisation's own subscription to a product.</summary>
    public Task<ApiResult<SubscriptionResponse>> SubscriptionAsync(string product, string? app, CancellationToken cancellationToken) => SubscriptionAsync(product, app, null, cancellationToken);

    /// <summary>The acting organisation's own subscription to a product, with no app set.</summary>
    public Task<ApiResult<SubscriptionResponse>> SubscriptionAsync(string product, CancellationToken cancellationToken) => SubscriptionAsync(product, (string?)null, cancellationToken);

    /// <summary>The acting organisation's own purchased seats.</summary>
    public Task<ApiResult<SeatsResponse>> SeatsAsync(string? app, CancellationToken cancellationToken) => SeatsAsync(app, null, cancellationToken);

    /// <summary>The acting organisation's own purchased seats, with no app set.</summary>
    public Task<ApiResult<SeatsResponse>> SeatsAsync(CancellationToken cancellationToken) => SeatsAsync((string?)null, cancellationToken);

    /// <summary>Subscribes the acting organisation itself.</summary>
    public Task<ApiResult<ContractedSubscription>> SubscribeAsync(SubscribeRequest request, Uri returnUrl, string? app, CancellationToken cancellationToken) => SubscribeAsync(request, returnUrl, app, null, cancellationToken);

    /// <summary>Subscribes the acting organisation itself, with no app set.</summary>
    public Task<ApiResult<ContractedSubscription>> SubscribeAsync(SubscribeRequest request, Uri returnUrl, CancellationToken cancellationToken) => SubscribeAsync(request, returnUrl, (string?)null, cancellationToken);

    /// <summary>Opens a payment link for the acting organisation itself.</summary>
    public Task<ApiResult<CheckoutResponse>> CheckoutAsync(string product, Uri returnUrl, string? app, CancellationToken cancellationToken) => CheckoutAsync(product, returnUrl, app, null, cancellationToken);

    /// <summary>Opens a payment link for the acting organisation itself, with no app set.</summary>
    public Task<ApiResult<CheckoutResponse>> CheckoutAsync(string product, Uri returnUrl, CancellationToken cancellationToken) => CheckoutAsync(product, returnUrl, (string?)null, cancellationToken);

    /// <summary>Cancels the acting organisation's own subscription to a product.</summary>
    public Task<ApiResult> CancelAsync(string product, string? app, CancellationToken cancellationToken) => CancelAsync(product, app, null, cancellationToken);

    /// <summary>Cancels the acting organisation's own subscription to a product, with no app set.</summary>
    public Task<ApiResult> CancelAsync(string product, CancellationToken cancellationToken) => CancelAsync(product, (string?)null, cancellationToken);

    /// <summary>Changes the acting organisation's own subscription to another plan.</summary>
    public Task<ApiResult> ChangePlanAsync(string product, ChangePlanRequest request, string? app, CancellationToken cancellationToken) => ChangePlanAsync(product, request, app, null, cancellationToken);

    /// <summary>Changes the acting organisation's own subscription to another plan, with no app set.</summary>
    public Task<ApiResult> ChangePlanAsync(string product, ChangePlanRequest request, CancellationToken cancellationToken) => ChangePlanAsync(product, request, (string?)null, cancellationToken);

    /// <summary>Changes the acting organisation's own purchased seats.</summary>
    public Task<ApiResult> ChangeSeatsAsync(string product, ChangeSeatsRequest request, string? app, CancellationToken cancellationToken) => ChangeSeatsAsync(product, request, app, null, cancellationToken);

    /// <summary>Changes the acting organisation's own purchased seats, with no app set.</summary>
    public Task<ApiResult> ChangeSeatsAsync(string product, ChangeSeatsRequest request, CancellationToken cancellationToken) => ChangeSeatsAsync(product, request, (string?)null, cancellationToken);

    /// <summary>The acting organisation's own payment method on file.</summary>
    public Task<ApiResult<PaymentMethodResponse>> PaymentMethodAsync(string? app, CancellationToken cancellationToken) => PaymentMethodAsync(app, null, cancellationToken);

    /// <summary>The acting organisation's own payment method on file, with no app set.</summary>
    public Task<ApiResult<PaymentMethodResponse>> PaymentMethodAsync(CancellationToken cancellationToken) => PaymentMethodAsync((string?)null, cancellationToken);

    /// <summary>Opens a payment-method-setup session for the acting organisation itself.</summary>
    public Task<ApiResult<PaymentMethodSessionResponse>> ChangePaymentMethodAsync(Uri returnUrl, string? app, CancellationToken cancellationToken) => ChangePaymentMethodAsync(returnUrl, app, null, cancellationToken);

    /// <summary>Opens a payment-method-setup session for the acting organisation itself, with no app set.</summary>
    public Task<ApiResult<PaymentMethodSessionResponse>> ChangePaymentMethodAsync(Uri returnUrl, CancellationToken cancellationToken) => ChangePaymentMethodAsync(returnUrl, (string?)null, cancellationToken);

    /// <summary>A page of the acting organisation's own invoices.</summary>
    public Task<ApiResult<InvoicesResponse>> InvoicesAsync(int? page, int? size, string? app, CancellationToken cancellationToken) => InvoicesAsync(page, size, app, null, cancellationToken);

    /// <summary>A page of the acting organisation's own invoices, with no app set.</summary>
    public Task<ApiResult<InvoicesResponse>> InvoicesAsync(int? page, int? size, CancellationToken cancellationToken) => InvoicesAsync(page, size, (string?)null, cancellationToken);

    /// <summary>An invoice of the acting organisation itself.</summary>
    public Task<ApiResult<InvoiceResponse>> InvoiceAsync(Guid invoiceId, string? app, CancellationToken cancellationToken) => InvoiceAsync(invoiceId, app, null, cancellationToken);

    /// <summary>An invoice of the acting organisation itself, with no app set.</summary>
    public Task<ApiResult<InvoiceResponse>> InvoiceAsync(Guid invoiceId, CancellationToken cancellationToken) => InvoiceAsync(invoiceId, (string?)null, cancellationToken);

    /// <summary>Retries collection on an invoice of the acting organisation itself.</summary>
    public Task<ApiResult<InvoiceResponse>> RetryInvoiceAsync(Guid invoiceId, string? app, CancellationToken cancellationToken) => RetryInvoiceAsync(invoiceId, app, null, cancellationToken);

    /// <summary>Retries collection on an invoice of the acting organisation itself, with no app set.</summary>
    public Task<ApiResult<InvoiceResponse>> RetryInvoiceAsync(Guid invoiceId, CancellationToken cancellationToken) => RetryInvoiceAsync(invoiceId, (string?)null, cancellationToken);
}
