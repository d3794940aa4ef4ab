using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Primitives.Feedback;

/// <summary>
/// A determinate progress bar: a track with a fill (the brand green) and the numeric
/// <see cref="Hint"/> sitting to its right in reading order.
/// </summary>
/// <remarks>
/// Determinate only: callers report how far along they are.
/// When the caller brings <see cref="OnStop"/>, the bar grows a stop button set at the end of
/// the same row: the handler owns whatever stopping means, and <see cref="Stopping"/>
/// turns the button off while that runs.
/// </remarks>
public sealed class ProgressBar : ComponentBase
{
    // The control the label describes, mirroring the input pattern: the element owns its name.
    private readonly string _labelId = $"progress-{Guid.NewGuid():N}";

    /// <summary>What is in progress, the accessible name of the bar and visible above it.</summary>
    [Parameter, EditorRequired]
    public required string Label { get; set; }

    /// <summary>The completed fraction, clamped to 0..1; absent (or not a number) reads as 0.</summary>
    [Parameter]
    public double Value { get; set; }

    /// <summary>What the fraction stands for, e.g. "50%" or "2 of 4 chapters"; set after the bar.</summary>
    [Parameter]
    public string? Hint { get; set; }

    /// <summary>
    /// The stop action: present only when the caller brings the handler, e.g.
    /// <code>&lt;ProgressBar Label="@l" Value="@v" OnStop="() =&gt; Jobs.CancelAsync(id)" /&gt;</code>
    /// </summary>
    [Parameter]
    public EventCallback OnStop { get; set; }

    /// <summary>Whether stopping is already under way, the button off while it is.</summary>
    [Parameter]
    public bool Stopping { get; set; }

    [Inject] private IStringLocalizer<ProgressBar> Text { get; set; } = null!;

    // Clamped so a determinate total overshooting as it settles still reads complete at most.
    private double Done => double.IsNaN(Value) ? 0 : Math.Clamp(Value, 0, 1);

    /// <summary>
    /// Rounds half away from zero, so a fraction of 0.125 gives 12.5 and reads 13, and 0.005 reads
    /// 1 rather than 0.
    /// </summary>
    private int Percent => (int)Math.Round(Done * 100, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Formatted with the invariant culture so a comma-decimal locale never writes "12,5%", which
    /// CSS would reject; 0.1234 gives "width: 12.34%".
    /// </summary>
    private string FillStyle =>
        string.Create(System.Globalization.CultureInfo.InvariantCulture, $"width: {Done * 100:0.##}%");

    /// <summary>
    /// Sequence numbers are fixed per source position, not per render, so they must stay constant
    /// for the diff to match elements across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "progress-bar");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "id", _labelId);
        builder.AddAttribute(4, "class", "progress-bar-label");
        builder.AddContent(5, Label);
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n    ");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "progress-bar-content");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "progress-bar-track");
        builder.AddAttribute(11, "role", "progressbar");
        // Points at the label span's generated id, which is unique per instance so two bars on one
        // screen never share a name.
        builder.AddAttribute(12, "aria-labelledby", _labelId);
        builder.AddAttribute(13, "aria-valuemin", "0");
        builder.AddAttribute(14, "aria-valuemax", "100");
        // The whole percent, not the raw fraction, so it agrees with the 0..100 bounds announced
        // above.
        builder.AddAttribute(15, "aria-valuenow", Percent);
        // A null hint leaves the attribute off, and assistive tech falls back to the numeric
        // value.
        builder.AddAttribute(16, "aria-valuetext", Hint);
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "progress-bar-fill");
        builder.AddAttribute(19, "style", FillStyle);
        builder.CloseElement();
        builder.CloseElement();
        // The button exists only when a handler is bound; an unbound callback renders nothing
        // rather than a dead control.
        if (OnStop.HasDelegate)
        {
            builder.OpenElement(20, "button");
            builder.AddAttribute(21, "type", "button");
            builder.AddAttribute(22, "class", "progress-bar-stop");
            builder.AddAttribute(23, "aria-label", Text["ProgressBar_Stop"]);
            builder.AddAttribute(24, "title", Text["ProgressBar_Stop"]);
            // A false value drops the attribute, so the button is enabled whenever Stopping is
            // off.
            builder.AddAttribute(25, "disabled", Stopping);
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnStop));
            builder.OpenComponent<BriroTor.Ui.Primitives.Icons.Icon>(27);
            builder.AddComponentParameter(28, "Name", "progress/stop");
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
        // The hint follows the content row, after the stop button, so it is never placed between
        // bar and button.
        if (Hint is not null)
        {
            builder.OpenComponent<BriroTor.Ui.Primitives.Feedback.Hint>(29);
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(content => { content.AddContent(31, Hint); }));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }
}
