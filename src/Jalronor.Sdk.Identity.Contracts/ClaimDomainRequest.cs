namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Nominates a domain to be claimed by the current tenant for realm discovery.
/// </summary>
/// <remarks>
/// The claim is not established by this call. The answer carries a challenge the
/// requester must publish at the domain; presenting the token for that challenge
/// is what actually establishes the claim. Until then the domain is unclaimed and
/// resolves to nothing.
/// </remarks>
public sealed record ClaimDomainRequest
{
	/// <summary>
	/// The canonical domain, as produced by the SDK's domain normaliser. Identity
	/// applies the same normalisation again: the two paths compare a
	/// <c>tenant_domains.domain NTEXT</c> column case-sensitively and must agree
	/// forever, and an unnormalised input would make the ownership challenge
	/// target the wrong hostname.
	/// </summary>
	public string Domain { get; init; }
}
