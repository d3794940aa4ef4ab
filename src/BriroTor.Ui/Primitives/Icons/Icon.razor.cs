using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui.Primitives.Icons;

/// <summary>
/// A named icon from the <see cref="IIconSet"/>, drawn inline as SVG at <see cref="Size"/> pixels.
/// </summary>
/// <remarks>
/// A themed icon draws both of its drawings; the theme's stylesheet shows the light or the dark
/// one. A name the set lacks draws an empty box of the same size, so the layout holds.
/// Icons are decoration: the control around them carries the accessible name.
/// </remarks>
public sealed class Icon : ComponentBase
{
    /// <summary>The icon's name in the set, e.g. <c>general/search</c>.</summary>
    [Parameter, EditorRequired]
    public required string Name { get; set; }

    /// <summary>The drawn width and height in pixels; 16 unless set.</summary>
    [Parameter]
    public int Size { get; set; } = 16;

    [Inject] private IIconSet Icons { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        switch (Icons.Find(Name))
        {
            case ThemedIcon themed:
                Draw(builder, 0, "icon icon-light", themed.Light);
                Draw(builder, 10, "icon icon-dark", themed.Dark);
                break;

            case SingleIcon single:
                Draw(builder, 20, "icon", single.Markup);
                break;

            default:
                Draw(builder, 30, "icon icon-missing", null);
                break;
        }
    }

    private void Draw(RenderTreeBuilder builder, int sequence, string painted, string? markup)
    {
        builder.OpenElement(sequence, "svg");
        builder.AddAttribute(sequence + 1, "class", painted);
        builder.AddAttribute(sequence + 2, "width", Size);
        builder.AddAttribute(sequence + 3, "height", Size);
        builder.AddAttribute(sequence + 4, "viewBox", "0 0 24 24");
        builder.AddAttribute(sequence + 5, "data-icon", Name);
        builder.AddAttribute(sequence + 6, "aria-hidden", "true");
        builder.AddAttribute(sequence + 7, "focusable", "false");
        if (markup is not null)
        {
            builder.AddMarkupContent(sequence + 8, markup);
        }
        builder.CloseElement();
    }
}
