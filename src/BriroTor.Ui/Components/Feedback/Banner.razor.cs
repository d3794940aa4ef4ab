using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui.Components.Feedback;

/// <summary>
/// Aviso persistente con un motivo y, a veces, una forma de seguir adelante. Es la excepción a los
/// toast: este nadie lo recoge y ya está — el aviso <em>es</em> la respuesta en pantalla a lo que se
/// acaba de hacer, y se queda mientras la página sea la que es.
/// </summary>
public sealed class Banner : ComponentBase
{
    private const string Scope = "b-i70v0ic5qb";

    /// <summary>
    /// La variante del aviso. Por defecto <see cref="BannerKind.Warning"/>.
    /// </summary>
    [Parameter]
    public BannerKind Kind { get; set; } = BannerKind.Warning;

    /// <summary>
    /// <c>true</c> para meter el aviso dentro de un formulario, entre los campos; si no, ocupa el
    /// ancho entero, arriba de una página.
    /// </summary>
    [Parameter]
    public bool Inline { get; set; }

    /// <summary>
    /// El motivo. La frase entera, que nadie ha de completar.
    /// </summary>
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// ¿Cómo se seguiría adelante? Solo donde sea obvio y baste con un clic. Es de la propia secuencia
    /// (<see cref="Link"/> por dentro), no de la tienda.
    /// </summary>
    [Parameter]
    public string PrimaryAction { get; set; }

    /// <summary>
    /// Cuando <see cref="PrimaryAction"/> se pulsa.
    /// </summary>
    [Parameter]
    public EventCallback OnPrimaryAction { get; set; }

    /// <summary>
    /// Otra forma de seguir adelante, detrás de <see cref="PrimaryAction"/>.
    /// </summary>
    [Parameter]
    public string SecondaryAction { get; set; }

    /// <summary>
    /// Cuando <see cref="SecondaryAction"/> se pulsa.
    /// </summary>
    [Parameter]
    public EventCallback OnSecondaryAction { get; set; }

    /// <summary>
    /// Any kind other than Error and Info, including an unnamed value, uses the warning icon.
    /// </summary>
    private string IconName => Kind switch
    {
        BannerKind.Error => "status/error",
        BannerKind.Info => "status/info",
        _ => "status/warning"
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // The kind's name in lower case becomes the class, so renaming a BannerKind member changes
        // its CSS class. For example, Error gives "banner banner-error banner-full".
        builder.AddAttribute(1, "class", "banner banner-" + Kind.ToString().ToLowerInvariant() + " " + (Inline ? "banner-inline" : "banner-full"));
        // Only errors use alert, which screen readers announce at once; warning and info use the
        // polite status role.
        builder.AddAttribute(2, "role", Kind == BannerKind.Error ? "alert" : "status");
        builder.AddAttribute(3, Scope);

        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "banner-icon");
        builder.AddAttribute(6, Scope);
        builder.OpenComponent<Icon>(7);
        builder.AddComponentParameter(8, "Name", IconName);
        builder.CloseComponent();
        builder.CloseElement();

        // Whitespace between icon and body, kept so inline spacing matches the markup layout.
        builder.AddMarkupContent(9, "\n    ");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "banner-body");
        builder.AddAttribute(12, Scope);

        builder.OpenElement(13, "span");
        builder.AddAttribute(14, "class", "banner-text");
        builder.AddAttribute(15, Scope);
        builder.AddContent(16, ChildContent);
        builder.CloseElement();

        // The actions wrapper is rendered only when there is at least one label; a null label
        // hides its action, but an empty string still renders one.
        if (PrimaryAction != null || SecondaryAction != null)
        {
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "banner-actions");
            builder.AddAttribute(19, Scope);

            if (PrimaryAction != null)
            {
                builder.OpenComponent<Link>(20);
                // Wraps the parent's callback with this component as receiver, so the component
                // re-renders after a click.
                builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create(this, OnPrimaryAction));
                builder.AddAttribute(22, "ChildContent", (RenderFragment)(content => content.AddContent(23, PrimaryAction)));
                builder.CloseComponent();
            }

            if (SecondaryAction != null)
            {
                builder.OpenComponent<Link>(24);
                // The secondary action always follows the primary in document and tab order.
                builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create(this, OnSecondaryAction));
                builder.AddAttribute(26, "ChildContent", (RenderFragment)(content => content.AddContent(27, SecondaryAction)));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }
}
