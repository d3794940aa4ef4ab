namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>Resultado de um pagamento iniciado para uma assinatura.</summary>
public sealed record CheckoutResponse
{
    /// <summary>URL para concluir o pagamento, quando houver.</summary>
    public string? Url { get; init; }

    /// <summary>Instruções de pagamento exibidas ao cliente, quando houver.</summary>
    public string? Instructions { get; init; }

    /// <summary>Referência externa para acompanhar a conciliação do pagamento.</summary>
    public required string Reference { get; init; }

    /// <summary>Texto com a referência do pagamento.</summary>
    public override string ToString() => $"{nameof(CheckoutResponse)} {{ {nameof(Reference)} = {Reference} }}";
}
