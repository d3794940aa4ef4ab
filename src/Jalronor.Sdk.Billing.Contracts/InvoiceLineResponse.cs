namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>Item de uma fatura com a composição do valor cobrado.</summary>
public sealed record InvoiceLineResponse
{
    /// <summary>Descrição exibida no resumo da fatura.</summary>
    public required string Description { get; init; }

    /// <summary>Quantidade cobrada deste item.</summary>
    public required int Quantity { get; init; }

    /// <summary>Valor unitário deste item, em centavos.</summary>
    public required long UnitAmountInCents { get; init; }

    /// <summary>Valor total deste item, em centavos.</summary>
    public required long AmountInCents { get; init; }

    /// <summary>Tipo deste item.</summary>
    public required string Kind { get; init; }

    /// <summary>Descrição seguida do valor total em centavos.</summary>
    public override string ToString() => $"{Description} {AmountInCents}";
}
