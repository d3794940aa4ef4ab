namespace Jalronor.Sdk.ApiClient;

using System.ComponentModel.DataAnnotations;
using Jalronor.Sdk.ApiClient.Resilience;
using Jalronor.Sdk.Composition.Settings;

/// <summary>Settings for the Jalronor API client (<c>ApiClient</c> section).</summary>
[Setting(Excluded = true)]
public sealed class ApiClientOptions
{
    /// <summary>Configuration section name for bindable Refit API client options.</summary>
    public const string SectionName = "ApiClient";

    /// <summary>Jalronor API base URL (scheme + host, no path). Prefixes must not include a trailing slash.</summary>
    [Required]
    [Setting(Format = SettingFormat.Url)]
    public string BaseAddress { get; set; } = string.Empty;

    /// <summary>Per-request timeout (maps to <see cref="System.Net.Http.HttpClient.Timeout"/>).</summary>
    [Setting(DefaultValue = "00:00:30")]
    public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

    /// <summary>Request header carrying the active tenant id.</summary>
    [Required]
    public string TenantHeader { get; set; } = "X-Tenant-Id";

    /// <summary>Relative path for the identity service (no trailing slash).</summary>
    [Required]
    public string IdentityPrefix { get; set; } = "/identity";

    /// <summary>Relative path for the members service (no trailing slash).</summary>
    [Required]
    public string MembersPrefix { get; set; } = "/members";

    /// <summary>Relative path for the federation service (no trailing slash).</summary>
    [Required]
    public string FederationPrefix { get; set; } = "/federation";

    /// <summary>Relative path for the entitlement service (no trailing slash).</summary>
    [Required]
    public string EntitlementsPrefix { get; set; } = "/entitlements";

    /// <summary>Relative path for the billing commands gateway (no trailing slash).</summary>
    [Required]
    public string BillingPrefix { get; set; } = "/billing";

    /// <summary>Gateway path prefix for the settings registry façade (no trailing slash).</summary>
    [Required]
    public string SettingsPrefix { get; set; } = "/settings";

    /// <summary>Gateway path prefix for the tenants façade (no trailing slash).</summary>
    [Required]
    public string TenantsPrefix { get; set; } = "/tenants";

    /// <summary>Gateway path prefix for the app catalog façade (no trailing slash).</summary>
    [Required]
    public string AppsPrefix { get; set; } = "/apps";

    /// <summary>Gateway path prefix for the storage façade (no trailing slash).</summary>
    [Required]
    public string StoragePrefix { get; set; } = "/storage";

    /// <summary>
    /// When <see langword="true"/> the SDK sends <c>Accept-Language</c> so server responses are localized to the
    /// client. On by default; disable it for a deterministic wire (e.g. in tests or raw protocol tooling).
    /// </summary>
    public bool SendAcceptLanguage { get; set; } = true;

    /// <summary>Polly HTTP resilience (retries and breaker).</summary>
    public ApiResilienceOptions Resilience { get; set; } = new();
}
