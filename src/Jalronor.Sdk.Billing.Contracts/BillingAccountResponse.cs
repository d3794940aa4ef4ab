namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>Dados de cobrança registados na assinatura.</summary>
public sealed record BillingAccountResponse
{
    /// <summary>Razão social ou nome do titular.</summary>
    public required string LegalName { get; init; }

    /// <summary>CPF ou CNPJ.</summary>
    public string? TaxId { get; init; }

    /// <summary>E-mail para cobrança e notificações.</summary>
    public required string BillingEmail { get; init; }

    /// <summary>Endereço de cobrança.</summary>
    public string? AddressLine { get; init; }

    /// <summary>Cidade.</summary>
    public required string City { get; init; }

    /// <summary>Estado ou região.</summary>
    public required string State { get; init; }

    /// <summary>CEP ou código postal.</summary>
    public required string PostalCode { get; init; }

    /// <summary>País em ISO 3166-1 alpha-2.</summary>
    public required string CountryCode { get; init; }

    /// <summary>Meio de pagamento, como <c>BTC</c> ou <c>USDT</c>.</summary>
    public required string Currency { get; init; }

    /// <summary>Texto com o nome do titular, sem os demais dados de cobrança.</summary>
    public override string ToString() => $"{nameof(BillingAccountResponse)} {{ {nameof(LegalName)} = {LegalName} }}";
}
