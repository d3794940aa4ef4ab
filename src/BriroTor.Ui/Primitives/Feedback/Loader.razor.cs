using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Primitives.Feedback;

/// <summary>
/// The spinner: something is under way and its answer is not in yet.
/// </summary>
/// <remarks>
/// The small one sits inline beside what it waits for; <see cref="Large"/> is the full-screen one.
/// </remarks>
public sealed class Loader : ComponentBase
{
    /// <summary>The large spinner, for a whole screen waiting.</summary>
    [Parameter]
    public bool Large { get; set; }

    [Inject] private IStringLocalizer<Loader> Text { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "loader " + (Large ? "loader-large" : "loader-small"));
        // Announced politely as a busy status, so a screen reader says the wait once.
        builder.AddAttribute(2, "role", "status");
        builder.AddAttribute(3, "aria-label", Text["Loader_Loading"].Value);
        builder.CloseElement();
    }
}
