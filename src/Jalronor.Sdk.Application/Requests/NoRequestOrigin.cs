namespace Jalronor.Sdk.Application.Requests;

/// <summary>
/// Where nothing asked for what it is doing — the natural origin of everything that begins inside the
/// application rather than at its edge: something carried out at start-up, loaded from configuration,
/// put in motion by nothing in particular.
///
/// <para>
/// It is explicit on purpose: what something accounts to is decided where that something begins, and
/// "decided to be nothing" is a decision too.
/// </para>
/// </summary>
public sealed class NoRequestOrigin : IRequestOrigin
{
    /// <summary>The one place "nothing asked for it" exists.</summary>
    public static readonly NoRequestOrigin Instance = new();

    /// <summary>
    /// Private, so Instance is the only value and a null Origin always means this one origin.
    /// </summary>
    private NoRequestOrigin()
    {
    }

    /// <summary>
    /// Nothing: the point of it. Whatever begins with this says so rather than carrying a value that
    /// happens to be empty.
    /// </summary>
    public Uri? Origin => null;
}
