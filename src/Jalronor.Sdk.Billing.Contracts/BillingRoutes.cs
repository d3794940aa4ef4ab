namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>Prefixo e subrotas da API de cobrança.</summary>
public static class BillingRoutes
{
    /// <summary>Prefixo compartilhado por todas as rotas.</summary>
    public const string Prefix = "/billing";

    /// <summary>Notificação de um provedor.</summary>
    public const string NotificationsSegment = "/notifications/{provider}";

    /// <summary>Subrota de catálogo.</summary>
    public const string PlansSegment = "/plans";

    /// <summary>Subrota de promoções.</summary>
    public const string PlansOnSaleSegment = "/plans/on-sale";

    /// <summary>Subrota de cadastro fiscal.</summary>
    public const string AccountSegment = "/account";

    /// <summary>Subrota de assinatura.</summary>
    public const string SubscriptionSegment = "/subscription";

    /// <summary>Subrota de coleção das assinaturas.</summary>
    public const string SubscriptionsSegment = "/subscriptions";

    /// <summary>Subrota de uma assinatura por produto.</summary>
    public const string SubscriptionOfProductSegment = "/subscriptions/{product}";

    /// <summary>Subrota de início de checkout.</summary>
    public const string CheckoutSegment = "/subscriptions/{product}/checkout";

    /// <summary>Subrota de cancelamento.</summary>
    public const string CancelSegment = "/subscriptions/{product}/cancel";

    /// <summary>Subrota de mudança do plano.</summary>
    public const string ChangePlanSegment = "/subscriptions/{product}/plan";

    /// <summary>Subrota de quantidade de assentos.</summary>
    public const string ChangeSeatsSegment = "/subscriptions/{product}/seats";

    /// <summary>Subrota de consulta dos assentos.</summary>
    public const string SeatsSegment = "/seats";

    /// <summary>Subrota do método de pagamento.</summary>
    public const string PaymentMethodSegment = "/payment-method";

    /// <summary>Subrota de faturas.</summary>
    public const string InvoicesSegment = "/invoices";

    /// <summary>Subrota de uma fatura.</summary>
    public const string InvoiceSegment = "/invoices/{id}";

    /// <summary>Subrota de retentativa de cobrança.</summary>
    public const string RetryInvoiceSegment = "/invoices/{id}/retry";

    /// <summary>Subrota de preços vigentes.</summary>
    public const string PricesSegment = "/prices";

    /// <summary>Subrota dos preços de um plano.</summary>
    public const string PricesOfPlanSegment = "/prices/{planId}";

    /// <summary>Subrota do histórico de preços de um plano.</summary>
    public const string PriceHistorySegment = "/prices/{planId}/history";

    /// <summary>Rota de notificação de um provedor.</summary>
    public const string Notifications = Prefix + NotificationsSegment;

    /// <summary>Rota do catálogo.</summary>
    public const string Plans = Prefix + PlansSegment;

    /// <summary>Rota das promoções.</summary>
    public const string PlansOnSale = Prefix + PlansOnSaleSegment;

    /// <summary>Rota do cadastro fiscal.</summary>
    public const string Account = Prefix + AccountSegment;

    /// <summary>Rota da assinatura.</summary>
    public const string Subscription = Prefix + SubscriptionSegment;

    /// <summary>Rota da coleção das assinaturas.</summary>
    public const string Subscriptions = Prefix + SubscriptionsSegment;

    /// <summary>Rota de uma assinatura por produto.</summary>
    public const string SubscriptionOfProduct = Prefix + SubscriptionOfProductSegment;

    /// <summary>Rota de início de checkout.</summary>
    public const string Checkout = Prefix + CheckoutSegment;

    /// <summary>Rota de cancelamento.</summary>
    public const string Cancel = Prefix + CancelSegment;

    /// <summary>Rota de mudança do plano.</summary>
    public const string ChangePlan = Prefix + ChangePlanSegment;

    /// <summary>Rota de quantidade de assentos.</summary>
    public const string ChangeSeats = Prefix + ChangeSeatsSegment;

    /// <summary>Rota de consulta dos assentos.</summary>
    public const string Seats = Prefix + SeatsSegment;

    /// <summary>Rota do método de pagamento.</summary>
    public const string PaymentMethod = Prefix + PaymentMethodSegment;

    /// <summary>Rota de faturas.</summary>
    public const string Invoices = Prefix + InvoicesSegment;

    /// <summary>Rota de uma fatura.</summary>
    public const string Invoice = Prefix + InvoiceSegment;

    /// <summary>Rota de retentativa de cobrança.</summary>
    public const string RetryInvoice = Prefix + RetryInvoiceSegment;

    /// <summary>Rota de preços vigentes.</summary>
    public const string Prices = Prefix + PricesSegment;

    /// <summary>Rota dos preços de um plano.</summary>
    public const string PricesOfPlan = Prefix + PricesOfPlanSegment;

    /// <summary>Rota do histórico de preços de um plano.</summary>
    public const string PriceHistory = Prefix + PriceHistorySegment;

    /// <summary>Rota dos preços de um plano.</summary>
    /// <param name="planId">Código do plano.</param>
    /// <exception cref="ArgumentException"><paramref name="planId"/> é nulo, vazio ou só espaços.</exception>
    public static string PricesOf(string planId)
    {
        // Null, empty or whitespace-only ids throw ArgumentException before any trimming, so the
        // route never ends in "/prices/".
        ArgumentException.ThrowIfNullOrWhiteSpace(planId);
        // The plan id is trimmed but not escaped, unlike a product in Segment. Any "/", "?" or "#"
        // it contains becomes part of the path as is. For example, " gold " gives
        // "/billing/prices/gold".
        return Prefix + "/prices/" + planId.Trim();
    }

    /// <summary>Rota do histórico de preços de um plano.</summary>
    /// <param name="planId">Código do plano.</param>
    /// <exception cref="ArgumentException"><paramref name="planId"/> é nulo, vazio ou só espaços.</exception>
    public static string PriceHistoryOf(string planId)
    {
        // Invalid ids are rejected here before trimming, just as in PricesOf.
        ArgumentException.ThrowIfNullOrWhiteSpace(planId);
        // This has the same trimming and no escaping as PricesOf, so the result always matches the
        // PriceHistory template. For example, "gold" gives "/billing/prices/gold/history".
        return Prefix + "/prices/" + planId.Trim() + "/history";
    }

    /// <summary>Rota de notificação de um provedor.</summary>
    /// <param name="provider">Nome do provedor, como <c>btcpay</c>.</param>
    /// <exception cref="ArgumentException"><paramref name="provider"/> é nulo, vazio ou só espaços.</exception>
    public static string NotificationsOf(string provider)
    {
        // Whitespace-only provider names throw here, so the route never ends in "/notifications/".
        ArgumentException.ThrowIfNullOrWhiteSpace(provider);
        // The provider name is trimmed and inserted without escaping, so a caller passing "btcpay"
        // gets "/billing/notifications/btcpay" to match the Notifications template.
        return Prefix + "/notifications/" + provider.Trim();
    }

    /// <summary>Rota de uma fatura do inquilino.</summary>
    /// <param name="invoiceId">Identificador da fatura.</param>
    public static string InvoiceOf(Guid invoiceId) => $"{Prefix}/invoices/{invoiceId}";

    /// <summary>Rota de retentativa de cobrança de uma fatura.</summary>
    /// <param name="invoiceId">Identificador da fatura.</param>
    public static string RetryInvoiceOf(Guid invoiceId) => $"{Prefix}/invoices/{invoiceId}/retry";

    /// <summary>Rota da assinatura de um produto.</summary>
    /// <param name="product">Produto, como <c>Courier</c>.</param>
    /// <exception cref="ArgumentException"><paramref name="product"/> é nulo, vazio ou só espaços.</exception>
    public static string SubscriptionOf(string product) => Prefix + "/subscriptions/" + Segment(product);

    /// <summary>Rota de início de checkout de um produto.</summary>
    /// <param name="product">Produto, como <c>Courier</c>.</param>
    /// <exception cref="ArgumentException"><paramref name="product"/> é nulo, vazio ou só espaços.</exception>
    public static string CheckoutOf(string product) => SubscriptionOf(product) + "/checkout";

    /// <summary>Rota de cancelamento de um produto.</summary>
    /// <param name="product">Produto, como <c>Courier</c>.</param>
    /// <exception cref="ArgumentException"><paramref name="product"/> é nulo, vazio ou só espaços.</exception>
    public static string CancelOf(string product) => SubscriptionOf(product) + "/cancel";

    /// <summary>Rota de mudança do plano de um produto.</summary>
    /// <param name="product">Produto, como <c>Courier</c>.</param>
    /// <exception cref="ArgumentException"><paramref name="product"/> é nulo, vazio ou só espaços.</exception>
    public static string ChangePlanOf(string product) => SubscriptionOf(product) + "/plan";

    /// <summary>Rota de quantidade de assentos de um produto.</summary>
    /// <param name="product">Produto, como <c>Courier</c>.</param>
    /// <exception cref="ArgumentException"><paramref name="product"/> é nulo, vazio ou só espaços.</exception>
    public static string ChangeSeatsOf(string product) => SubscriptionOf(product) + SeatsSegment;

    /// <summary>
    /// This is the only product check shared by SubscriptionOf and every route built on it, so
    /// CheckoutOf, CancelOf, ChangePlanOf and ChangeSeatsOf validate, trim and escape in the same
    /// way.
    /// </summary>
    private static string Segment(string product)
    {
        // The whitespace check runs before Trim, so a value made only of spaces throws here
        // instead of producing an empty segment such as "/billing/subscriptions/".
        ArgumentException.ThrowIfNullOrWhiteSpace(product);
        // Trimming comes before escaping, so outer spaces are dropped rather than kept as "%20".
        // Uri.EscapeDataString turns "/" into "%2F", so the product always stays one path segment.
        // For example, " Courier " gives "/billing/subscriptions/Courier", and "a b" gives
        // "a%20b".
        return Uri.EscapeDataString(product.Trim());
    }
}
