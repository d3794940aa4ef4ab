namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>
/// Nova quantidade de assentos de uma assinatura.
/// </summary>
public sealed record ChangeSeatsRequest
{
    /// <summary>Quantidade de assentos.</summary>
    public int? Quantity { get; init; }

    /// <summary>Texto com a quantidade pedida.</summary>
    public override string ToString() => $"{nameof(ChangeSeatsRequest)} {{ {nameof(Quantity)} = {Quantity} }}";
}
