namespace Jalronor.Sdk.ApiClient.Results;

/// <summary>
/// The closed failure vocabulary the API client family carries:
/// stable dotted codes for failures of the transport itself, not the
/// serving host's own business codes. When the host answers non-success,
/// the response body's own code and message reach the caller unchanged,
/// so a business refusal like `members.bad-request` arrives as itself,
/// never re-keyed here.
/// </summary>
public static class ApiErrors
{
    /// <summary>The serving host could not be reached at all, no host port open, connection dropped. Surfaced locally.</summary>
    public const string UnreachableCode = "api.unreachable";

    /// <summary>The call ran past the resilience policy's default attempt timeout. Surfaced locally.</summary>
    public const string TimeoutCode = "api.timeout";

    /// <summary>A credential-bearing call ran with no cached session to send, the caller signs in first. Surfaced locally on the non-client path.</summary>
    public const string NoSessionCode = "api.no-session";

    /// <summary>A response declared a success status but its body would not decode as the contract, a contract drift.</summary>
    public const string UnreadableCode = "api.unreadable";
}
