namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>
/// Mudança do plano de uma assinatura, por upgrade ou downgrade.
/// </summary>
public sealed record ChangePlanRequest
{
    /// <summary>Plano para o qual migrar.</summary>
    public string? PlanId { get; init; }

    /// <summary>Ciclo de cobrança do novo plano.</summary>
    public string? Period { get; init; }

    /// <summary>Texto com o plano e o ciclo pedidos.</summary>
    public override string ToString() => $"{nameof(ChangePlanRequest)} {{ {nameof(PlanId)} = {PlanId}, {nameof(Period)} = {Period} }}";
}
