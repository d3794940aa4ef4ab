namespace Jalronor.Sdk.Entitlements.Contracts;

/// <summary>
/// Assigns a plan to the current tenant.
/// </summary>
public sealed record AssignPlanRequest
{
    /// <summary>
    /// The plan being assigned.
    /// </summary>
    public string PlanId { get; init; }

    /// <inheritdoc />
    public override string ToString() => $"{nameof(AssignPlanRequest)} {{ {nameof(PlanId)} = {PlanId} }}";
}
