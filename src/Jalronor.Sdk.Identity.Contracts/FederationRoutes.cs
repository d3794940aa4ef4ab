namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Owned Federation resources.
/// </summary>
public static class FederationRoutes
{
    /// <summary>
    /// Federation resource prefix.
    /// </summary>
    public const string Prefix = "/federation";

    /// <summary>
    /// Singleton Federation setup route segment.
    /// </summary>
    public const string FederationSegment = "";

    /// <summary>
    /// Email-domain collection route segment.
    /// </summary>
    public const string DomainsSegment = "/domains";

    /// <summary>
    /// Email-domain claim route segment.
    /// </summary>
    public const string DomainSegment = "/domains/{domain}";

    /// <summary>
    /// Email-domain verification action route segment.
    /// </summary>
    public const string VerifyDomainSegment = "/domains/{domain}/verify";

    /// <summary>
    /// Singleton Federation setup route path.
    /// </summary>
    public const string Federation = Prefix;

    /// <summary>
    /// Email-domain collection route path.
    /// </summary>
    public const string Domains = Prefix + DomainsSegment;

    /// <summary>
    /// Email-domain route path.
    /// </summary>
    public const string Domain = Prefix + DomainSegment;

    /// <summary>
    /// Email-domain verification route path.
    /// </summary>
    public const string VerifyDomain = Prefix + VerifyDomainSegment;

    /// <summary>
    /// Creates an email-domain route path.
    /// </summary>
    /// <param name="domain">Domain resource identifier.</param>
    /// <returns>Domain route path.</returns>
    public static string DomainOf(string domain)
    {
        // Rejects null, empty and whitespace-only input before building the path, since an empty
        // segment would yield "/federation/domains/" and point at the collection route instead of
        // one claim. VerifyDomainOf inherits this check.
        ArgumentException.ThrowIfNullOrWhiteSpace(domain);
        // Escaping keeps the domain as the single {domain} segment: "example.com" passes through
        // unchanged, while "a/b" becomes "a%2Fb" rather than adding a path level.
        return $"{Prefix}/domains/{Uri.EscapeDataString(domain)}";
    }

    /// <summary>
    /// Creates an email-domain verification route path.
    /// </summary>
    /// <param name="domain">Domain resource identifier.</param>
    /// <returns>Domain verification route path.</returns>
    public static string VerifyDomainOf(string domain) =>
        $"{DomainOf(domain)}/verify";
}
