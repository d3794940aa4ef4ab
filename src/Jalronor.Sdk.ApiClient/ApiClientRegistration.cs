using Microsoft.Extensions.DependencyInjection;
using Refit;

namespace Jalronor.Sdk.ApiClient;

/// <summary>
/// One Refit client type paired with the thunk that registers it.
/// </summary>
public sealed class ApiClientRegistration
{
    /// <summary>The interface whose implementation Refit will generate.</summary>
    public required Type Api { get; init; }

    /// <summary>Registration of a typed <see cref="HttpClient"/> for that interface onto
    /// the <see cref="IServiceCollection" />, returning the builder so the caller can
    /// attach its handlers.</summary>
    public required Func<IServiceCollection, RefitSettings, IHttpClientBuilder> Register { get; init; }
}
