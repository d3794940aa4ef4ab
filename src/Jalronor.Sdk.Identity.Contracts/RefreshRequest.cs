namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>Rotation request for the refresh cookie — and for nothing else: no body field can name an audience or a tenant, because no body value may choose what a grant becomes.</summary>
public sealed record RefreshRequest
{
    public string RefreshToken { get; init; }

    /// <summary>
    /// Masked like every other secret, since this token is what rotates a session.
    /// </summary>
    public override string ToString() => $"{nameof(RefreshRequest)} {{ {nameof(RefreshToken)} = ******** }}";
}
