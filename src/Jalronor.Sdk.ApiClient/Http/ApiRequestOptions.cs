using System.Net.Http;

namespace Jalronor.Sdk.ApiClient.Http;

/// <summary>Flags an SDK request as anonymous, so the session handlers neither attach nor renew a session.
/// Travels in <see cref="HttpRequestMessage.Options"/>.
/// </summary>
/// <remarks><para><b>An anonymous request gets no session attached and no re-authentication.</b></para>
/// <para>The flag is carried in <see cref="HttpRequestMessage.Options"/> rather than in a header, so it
/// stays with the request message through every attempt.</para></remarks>
public static class ApiRequestOptions
{
    /// <summary>The option key under which <see cref="Anonymous"/> is carried on a request.</summary>
    public const string AnonymousProperty = "Jalronor.ApiClient.Anonymous";

    /// <summary>Reports whether <paramref name="request"/> is flagged anonymous.</summary>
    /// <exception cref="ArgumentNullException"><paramref name="request"/> is <see langword="null"/>.</exception>
    public static bool IsAnonymous(this HttpRequestMessage request)
    {
        ArgumentNullException.ThrowIfNull(request);

        // A missing key and a false value both count as not anonymous.
        return request.Options.TryGetValue(Anonymous, out var value) && value;
    }

    /// <summary>The option that flags a request as anonymous.</summary>
    public static readonly HttpRequestOptionsKey<bool> Anonymous = new(AnonymousProperty);
}
