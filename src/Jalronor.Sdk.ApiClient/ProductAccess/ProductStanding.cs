namespace Jalronor.Sdk.ApiClient.ProductAccess;

/// <summary>The shape of what a held sign-in leaves an app fit to do.</summary>
public enum ProductStanding
{
    /// <summary>
    /// Checking comes before any answer from the service, so no standing is known yet.
    /// </summary>
    Checking,
    SignedOut,
    NoPlan,
    Unverified,
    /// <summary>The service could not be reached; the held sign-in is left standing and the next load tries again.</summary>
    Unreachable,
    Granted,
}
