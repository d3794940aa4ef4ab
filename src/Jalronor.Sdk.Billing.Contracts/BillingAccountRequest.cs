namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>Dados de titular e cobrança informados para uma assinatura.</summary>
public sealed record BillingAccountRequest
{
    /// <summary>Razão social ou nome do titular.</summary>
    public string? LegalName { get; init; }

    /// <summary>CPF ou CNPJ.</summary>
    public string? TaxId { get; init; }

    /// <summary>E-mail de cobrança.</summary>
    public string? BillingEmail { get; init; }

    /// <summary>Endereço de cobrança.</summary>
    public string? AddressLine { get; init; }

    /// <summary>Cidade.</summary>
    public string? City { get; init; }

    /// <summary>Estado ou região.</summary>
    public string? State { get; init; }

    /// <summary>CEP ou código postal.</summary>
    public string? PostalCode { get; init; }

    /// <summary>País em ISO 3166-1 alpha-2.</summary>
    public string? CountryCode { get; init; }

    /// <summary>Meio de pagamento, como <c>BTC</c> ou <c>USDT</c>.</summary>
    public string? Currency { get; init; }

    /// <summary>Texto com o nome do titular, sem os demais dados de cobrança.</summary>
    public override string ToString() => $"{nameof(BillingAccountRequest)} {{ {nameof(LegalName)} = {LegalName} }}";
}
