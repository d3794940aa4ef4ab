namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>
/// GET /v1/seats — seat entitlement headroom. Metering remains Jalronor.Cloud's job: the caller counts the
/// seats it actually uses and compares. <see cref="Allowed"/> is null when the plan declares no limit.
/// </summary>
public sealed record SeatsResponse
{
    public int? Allowed { get; init; }
    public int Taken { get; init; }

    /// <summary>
    /// A null Allowed prints as nothing, so a plan with no limit logs with a blank Allowed.
    /// </summary>
    public override string ToString() =>
        $"{nameof(SeatsResponse)} {{ {nameof(Allowed)} = {Allowed}, {nameof(Taken)} = {Taken} }}";
}
