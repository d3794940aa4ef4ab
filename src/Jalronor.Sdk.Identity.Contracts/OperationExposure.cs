namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Who may call an operation.
/// </summary>
public enum OperationExposure
{
    /// <summary>Any caller, through the public API.</summary>
    Public,

    /// <summary>Only the platform's own hosts, such as the primary.</summary>
    Platform,

    /// <summary>No outside caller: a step of another flow inside the platform, not a public verb.</summary>
    Internal,
}
