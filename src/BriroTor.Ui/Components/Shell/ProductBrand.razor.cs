using BriroTor.Ui.Primitives.Feedback;

using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// The brand mark of the main toolbar - the product's initials in an amber project icon beside
/// the product name.
///
/// <para>
/// The product name is the heading of the lockup. The version closes the lockup, as a hint under
/// the name, when the host hands one in.
/// </para>
/// </summary>
public sealed partial class ProductBrand : ComponentBase
{
    /// <summary>The initials the brand circle carries - Garvotec's monogram, drawn in amber.</summary>
    private const string TheMark = "Kf";

    /// <summary>The product version the lockup echoes, when the host supplies one.</summary>
    [Parameter]
    public string? Version { get; set; }

    /// <summary>The localizer the product name and the version lockup are read from.</summary>
    [Inject]
    private IStringLocalizer<ProductBrand> Text { get; set; } = null!;
}
