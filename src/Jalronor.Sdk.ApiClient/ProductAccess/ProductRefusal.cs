namespace Jalronor.Sdk.ApiClient.ProductAccess;

/// <summary>The shape of one refusal: the reason the service answered or the call did not.</summary>
public enum ProductRefusal
{
    /// <summary>The call could not be made: the service is down or the request timed out. The held sign-in is left standing and the next load tries again.</summary>
    Unreachable,
    /// <summary>The service saw no live sign-in this building could use, so the held one is cleared.</summary>
    InvalidCredential,
    /// <summary>
    /// The service answered and declined; unlike InvalidCredential, the held sign-in is not cleared
    /// here.
    /// </summary>
    Refused,
}
