using System.Globalization;

using BriroTor.Ui.Primitives.Feedback;

using Microsoft.AspNetCore.Components;

namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// The application's top bar - the identity gradient band with the runtime-owned controls
/// seated at the inline start and the hosted page's controls trailing to the inline end.
///
/// <para>
/// The band is two decorative gradient layers, a dark and a light one, hidden from the
/// accessibility tree. The dark layer takes the <c>header</c> tint of the bar's identity colour,
/// the light layer the <c>header-light</c> tint.
/// </para>
/// </summary>
public sealed partial class MainToolbar : ComponentBase
{
    /// <summary>The identity colour whose tints paint the bar's gradient.</summary>
    [Parameter, EditorRequired]
    public required ProjectColor Color { get; set; }

    /// <summary>The runtime-owned controls at the inline start.</summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>The trailing controls - the hosted page's own, pushed to the inline end.</summary>
    [Parameter]
    public RenderFragment? End { get; set; }

    /// <summary>The custom-property run that paints <paramref name="tint"/> into the bar's tint variable.</summary>
    /// <param name="tint">Which identity tint - the dark layer's or the light one's.</param>
    /// <returns>The declaration text for the inline style.</returns>
    private string TintOf(string tint) =>
        $"--main-toolbar-tint: var(--identity-{Color.ToString().ToLower(CultureInfo.InvariantCulture)}-{tint})";
}
