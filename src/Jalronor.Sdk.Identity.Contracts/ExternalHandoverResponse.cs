using System.Diagnostics.CodeAnalysis;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Opaque handover code returned by a successful external callback.
/// </summary>
/// <param name="Code">The short-lived single-use authorization code.</param>
public sealed record ExternalHandoverResponse
{
    /// <summary>
    /// The short-lived single-use authorization code.
    /// </summary>
    public required string? Code { get; init; }

    /// <inheritdoc />
    public override string ToString() => "ExternalHandoverResponse { Code = ******** }";
}
