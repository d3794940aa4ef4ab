namespace Jalronor.Sdk.Security.Authorization;

/// <summary>
/// Configuration for the authorization pipeline behavior.
/// </summary>
/// <remarks>
/// <para>
/// One knob, and it is about the work that did not say. A handler with a
/// <see cref="RequiresPermissionAttribute"/> on it is decided by its attribute; a handler with no
/// attribute is decided here, and the default refuses it.
/// </para>
/// </remarks>
public sealed class AuthorizationOptions
{
    /// <summary>
    ///   The configuration section this is bound from.
    /// </summary>
    public const string SectionName = "Authorization";

    /// <summary>
    /// Gets or sets what a request that declares nothing is decided as.
    /// </summary>
    public UndeclaredWork Undeclared { get; set; } = UndeclaredWork.Deny;
}
