namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Declares, on a request contract, who owns the data the operation touches and who may call it.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class ContractRouteAttribute : Attribute
{
    /// <summary>Gets whether the operation touches platform-owned or tenant-owned data.</summary>
    public OwnershipClass Ownership { get; init; }

    /// <summary>Gets who may call the operation; public unless said otherwise.</summary>
    public OperationExposure Exposure { get; init; } = OperationExposure.Public;
}
