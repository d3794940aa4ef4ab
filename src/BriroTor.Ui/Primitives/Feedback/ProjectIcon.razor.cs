using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui.Primitives.Feedback;

/// <summary>
/// A project's chosen identity: a small rounded square on the user's chosen
/// <see cref="ProjectColor"/> carrying the project's own <see cref="Initials"/>.
/// </summary>
/// <remarks>
/// The fill is a gradient between the colour's start and end identity variables.
/// Two sizes only, the row icon at 20px and the header icon at 32px.
/// </remarks>
public sealed class ProjectIcon : ComponentBase
{
    /// <summary>20 for list rows, 32 for the header.</summary>
    [Parameter]
    public int Size { get; set; } = 20;

    /// <summary>The project's own letters shown on the icon.</summary>
    [Parameter, EditorRequired]
    public required string Initials { get; set; }

    /// <summary>The user-chosen identity; the fill reads from it.</summary>
    [Parameter, EditorRequired]
    public required ProjectColor Color { get; set; }

    /// <summary>
    /// The only sizes accepted; anything else throws when parameters are set.
    /// </summary>
    private static readonly int[] TheSizes = [20, 32];

    private string Filled
    {
        get
        {
            // The enum name lowercased invariantly picks the CSS variables, so a member named Teal
            // reads --identity-teal-start and --identity-teal-end; renaming a member renames its
            // variables.
            var stem = Color.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            return $"background-image: linear-gradient(var(--identity-{stem}-start), var(--identity-{stem}-end))";
        }
    }

    protected override void OnParametersSet()
    {
        // Checked on every parameter set, so a bad size fails before any render.
        if (!TheSizes.Contains(Size))
        {
            throw new ArgumentOutOfRangeException(nameof(Size), Size, "A project icon is drawn at 20 or 32.");
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "project-icon project-icon-" + Size.ToString());
        builder.AddAttribute(2, "style", Filled);
        // Hidden from assistive tech; the initials are decoration beside the project name shown
        // elsewhere.
        builder.AddAttribute(3, "aria-hidden", "true");
        builder.AddContent(4, Initials);
        builder.CloseElement();
    }
}
