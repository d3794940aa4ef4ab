namespace Jalronor.Sdk.ApiClient.Addresses;

using Microsoft.Extensions.Options;

/// <inheritdoc />
public sealed class ApiAddresses(IOptions<ApiClientOptions> options) : IApiAddresses
{
    /// <summary>
    /// The base address is read through Value on every Resolve call.
    /// </summary>
    private readonly IOptions<ApiClientOptions> _options = options ?? throw new ArgumentNullException(nameof(options));

    /// <inheritdoc />
    public string? Resolve(string? address)
    {
        // A null, empty or whitespace address resolves to null, never to the base address itself.
        if (string.IsNullOrWhiteSpace(address))
        {
            return null;
        }

        // An absolute form stands as given.
        if (Uri.IsWellFormedUriString(address, UriKind.Absolute))
        {
            // An absolute address returns unchanged, whatever its scheme.
            return address;
        }

        // A relative form joins the API's base address, but only of an http(s) base; otherwise it stands as given.
        return Uri.TryCreate(_options.Value.BaseAddress, UriKind.Absolute, out var baseAddress)
            && (baseAddress.Scheme == Uri.UriSchemeHttps || baseAddress.Scheme == Uri.UriSchemeHttp)
            && Uri.TryCreate(baseAddress, address, out var resolved)
                ? resolved.AbsoluteUri
                : address;
    }
}
