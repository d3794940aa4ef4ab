using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BriroTor.Ui.Primitives.Inputs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace BriroTor.Ui.Components.Forms;

/// <summary>
/// Alternativas mutuamente excluyentes en un grupo de puntas. Está eligiendo, aunque todavía no ha elegido: la primera alternativa queda abordable con el grupo sin elecciones. Las flechas se mueven entre punta y punta y confirman la elección al pasar. Con <see cref="Clearable"/>, pulsar la elección la anula.
/// </summary>
/// <typeparam name="TValue">El tipo de cada alternativa.</typeparam>
public sealed class SegmentedControl<TValue> : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Imported only on the first arrow-key move that changes the choice, so a control driven by
    /// mouse alone never loads the module.
    /// </summary>
    private const string TheScript = "./_content/BriroTor.Ui/Components/Forms/SegmentedControl.razor.js";

    /// <summary>
    /// Scope attribute added to every element so the component's isolated styles apply to it; it
    /// must match the stylesheet's scope.
    /// </summary>
    private const string Scope = "b-ddjqkfs2hh";

    private ElementReference _group;

    /// <summary>El único módulo del control, traído perezoso.</summary>
    private IJSObjectReference _focus;

    /// <summary>
    /// Set by an arrow-key choice and consumed after the next render, so focus follows the newly
    /// chosen button only once the tabindex values are updated.
    /// </summary>
    private bool _focusChosen;

    /// <summary>
    /// Las alternativas, en orden.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public required IReadOnlyList<TValue> Options { get; set; }

    /// <summary>
    /// Lo que se ve de cada alternativa.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public required Func<TValue, string> TextOf { get; set; }

    /// <summary>
    /// La alternativa elegida. Sin elección se queda el valor por defecto y el mando abordable es la primera alternativa.
    /// </summary>
    [Parameter]
    public TValue Value { get; set; }

    /// <summary>
    /// Al elegir (o anular la elección, con <see cref="Clearable"/>) otra alternativa.
    /// </summary>
    [Parameter]
    public EventCallback<TValue> ValueChanged { get; set; }

    /// <summary>
    /// Pulsar la elección la anula y deja el valor por defecto.
    /// </summary>
    [Parameter]
    public bool Clearable { get; set; }

    /// <summary>
    /// Impide elegir.
    /// </summary>
    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>
    /// El id del elemento que le da nombre al grupo, para <c>aria-labelledby</c>.
    /// </summary>
    [Parameter]
    public string LabelledBy { get; set; }

    [Inject]
    private IJSRuntime Script { get; set; }

    /// <summary>
    /// False when Value is default or not among Options; then the first option becomes the tab
    /// stop.
    /// </summary>
    private bool IsChosen => Options.Any(option => EqualityComparer<TValue>.Default.Equals(option, Value));

    public async ValueTask DisposeAsync()
    {
        if (_focus is not null)
        {
            // The circuit may already be gone when the component is disposed; the module is then
            // unreachable and the error is ignored.
            try { await _focus.DisposeAsync(); }
            catch (JSDisconnectedException) { }
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_focusChosen)
        {
            _focusChosen = false;
            // Reset before awaiting so a render during the import does not move focus a second
            // time.
            _focus ??= await Script.InvokeAsync<IJSObjectReference>("import", TheScript);
            await _focus.InvokeVoidAsync("focusChosen", _group);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "segmented-control");
        builder.AddAttribute(2, "role", "radiogroup");
        builder.AddAttribute(3, "aria-labelledby", LabelledBy);
        builder.AddAttribute(4, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, PressAsync));
        builder.AddAttribute(5, Scope);
        builder.AddElementReferenceCapture(6, reference => _group = reference);

        for (var index = 0; index < Options.Count; index++)
        {
            var option = Options[index];
            var chosen = EqualityComparer<TValue>.Default.Equals(option, Value);
            // Exactly one tab stop: the chosen button, or the first when nothing is chosen. With
            // no options there is none.
            var reachable = chosen || (index == 0 && !IsChosen);

            builder.OpenComponent<SegmentedButton>(7);
            builder.AddComponentParameter(8, "Selected", chosen);
            builder.AddComponentParameter(9, "Disabled", Disabled);
            builder.AddComponentParameter(10, "tabindex", reachable ? "0" : "-1");
            builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create(this, () => ChooseAsync(option)));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(13, TextOf(option))));
            // Keyed by the option itself, so options should be distinct; duplicate keys make
            // rendering fail.
            builder.SetKey(option);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    private Task ChooseAsync(TValue option)
    {
        if (EqualityComparer<TValue>.Default.Equals(option, Value))
        {
            if (!Clearable)
            {
                return Task.CompletedTask;
            }
            // Clearing sets the default both locally and through the callback, so it takes effect
            // even without two-way binding.
            Value = default(TValue);
            return ValueChanged.InvokeAsync(default(TValue));
        }

        Value = option;
        return ValueChanged.InvokeAsync(option);
    }

    private async Task PressAsync(KeyboardEventArgs pressed)
    {
        var step = pressed.Key switch
        {
            "ArrowRight" or "ArrowDown" => 1,
            "ArrowLeft" or "ArrowUp" => -1,
            _ => 0
        };
        if (step == 0 || Options.Count == 0 || Disabled)
        {
            return;
        }

        // -1 when nothing is chosen: a forward step lands on index 0, and a backward step clamps
        // to 0 as well and chooses it.
        var at = Options.ToList().FindIndex(option => EqualityComparer<TValue>.Default.Equals(option, Value));
        // Clamped, not wrapped: at the ends the key does nothing. For example, with 3 options, at
        // 2 plus 1 gives 2 and returns.
        var to = Math.Clamp(at + step, 0, Options.Count - 1);
        if (to == at)
        {
            return;
        }
        _focusChosen = true;
        await ChooseAsync(Options[to]);
    }
}
