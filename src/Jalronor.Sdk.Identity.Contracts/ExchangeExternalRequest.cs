namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Request to exchange a short-lived single-use authorization code for access and id tokens.
/// </summary>
public sealed record ExchangeExternalRequest
{
    /// <summary>
    /// The authorization code returned by the identity server. A Url Safe 32-byte random code.
    /// </summary>
    public string? Code { get; init; }

    /// <inheritdoc />
    public override string ToString() => "ExchangeExternalRequest { Code = ******** }";
}
