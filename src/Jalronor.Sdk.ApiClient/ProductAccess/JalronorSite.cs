using System.ComponentModel.DataAnnotations;
using Jalronor.Sdk.Composition.Settings;
using Jalronor.Sdk.Desktop.Links;
using Microsoft.Extensions.Options;

namespace Jalronor.Sdk.ApiClient.ProductAccess;

/// <summary>The Jalronor site's location: its settings, missing or malformed
/// until configuration says otherwise.</summary>
[Setting(Excluded = true)]
public sealed class JalronorSiteOptions
{
    /// <summary>The section's name.</summary>
    public const string SectionName = "Site";

    /// <summary>
    /// Where the site lives – the one base every page the desktop opens there
    /// is spelled from. No default.
    /// </summary>
    [Required]
    [Setting(Format = SettingFormat.Uri)]
    public string BaseAddress { get; set; } = string.Empty;

    /// <summary>Whether the address is an absolute http or https uri.</summary>
    public bool IsValid() =>
        Uri.TryCreate(BaseAddress, UriKind.Absolute, out var address) &&
        address.Scheme is { } scheme &&
        (scheme == Uri.UriSchemeHttps || scheme == Uri.UriSchemeHttp);
}

/// <summary>
/// The Jalronor site, as a client declares it: the base address every page rooted
/// there is spelled from, and the pages themselves –
/// <c>account/subscriptions/{Product}</c>, <c>sign-up</c>, <c>forgot-password</c>.
/// </summary>
/// <remarks>
/// Every link onto the site's pages comes from here, resolved against the
/// configured base address.
/// </remarks>
public sealed class JalronorSite
{
    /// <summary>The page the link onto sign-up opens.</summary>
    public const string SignUpPage = "sign-up";

    /// <summary>The page the link onto password recovery opens.</summary>
    public const string ForgotPasswordPage = "forgot-password";

    /// <summary>
    /// The page where the account's subscriptions are chosen and paid for, its
    /// product segment omitted.
    /// </summary>
    public const string SubscriptionsPage = "account/subscriptions";

    /// <summary>
    /// Options are kept whole and read on each use, so a changed product or base address shows up
    /// in the next link.
    /// </summary>
    private readonly IExternalLinks _links;
    private readonly IOptions<JalronorSiteOptions> _site;
    private readonly IOptions<ProductAccessOptions> _product;

    /// <summary>Creates the client.</summary>
    public JalronorSite(IExternalLinks links, IOptions<JalronorSiteOptions> site,
        IOptions<ProductAccessOptions> product)
    {
        ArgumentNullException.ThrowIfNull(links);
        ArgumentNullException.ThrowIfNull(site);
        ArgumentNullException.ThrowIfNull(product);
        _links = links;
        _site = site;
        _product = product;
    }

    /// <summary>
    /// The page the link onto this product's subscription opens – the
    /// <c>account/subscriptions/{Product}</c> spelling, its product segment
    /// <see cref="ProductAccessOptions.Product"/>.
    /// </summary>
    /// <remarks>Read where asked, not bound once.</remarks>
    public string SubscriptionPage => $"{SubscriptionsPage}/{_product.Value.Product}";

    /// <summary>
    /// Opens the registration page in the default browser.
    /// </summary>
    /// <param name="cancellationToken">Forwarded to the browser launch.</param>
    /// <returns>The task.</returns>
    public Task SignUpAsync(CancellationToken cancellationToken = default) =>
        OpenAsync(SignUpPage, cancellationToken);

    /// <summary>
    /// Opens password recovery on the same site.
    /// </summary>
    /// <param name="cancellationToken">Forwarded to the browser launch.</param>
    /// <returns>The task.</returns>
    public Task ForgotPasswordAsync(CancellationToken cancellationToken = default) =>
        OpenAsync(ForgotPasswordPage, cancellationToken);

    /// <summary>
    /// Opens the subscription page for this product in the default browser.
    /// </summary>
    /// <param name="cancellationToken">Forwarded to the browser launch.</param>
    /// <returns>The task.</returns>
    public Task SubscriptionAsync(CancellationToken cancellationToken = default) =>
        OpenAsync(SubscriptionPage, cancellationToken);

    /// <summary>
    /// The absolute address the site's page at this path has, relative to the
    /// configured base.
    /// </summary>
    /// <param name="page">The page's path, relative to the site's root.</param>
    /// <returns>The absolute address.</returns>
    public Uri AddressOf(string page)
    {
        // Null, empty or whitespace pages throw; a blank relative part would resolve to the base
        // itself.
        ArgumentException.ThrowIfNullOrWhiteSpace(page);

        // The base ends with a slash, or resolving the page would replace its
        // last segment instead of appending to the address.
        var baseAddress = _site.Value.BaseAddress;
        return new Uri(
            new Uri(baseAddress.EndsWith('/') ? baseAddress : baseAddress + "/", UriKind.Absolute),
            page);
    }

    /// <summary>Opens one of the site's pages.</summary>
    private Task OpenAsync(string page, CancellationToken cancellationToken) =>
        _links.OpenAsync(AddressOf(page), cancellationToken);
}
