using BriroTor.Contracts.Connections;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Connections;

/// <summary>
/// The secrets a saved connection still needs before it can connect, named in one line under the
/// row; nothing at all when none are missing.
/// </summary>
public sealed class MissingSecretsHint : ComponentBase
{
    /// <summary>The fields whose secrets the store does not hold.</summary>
    [Parameter]
    public IReadOnlyList<ConnectionField> Fields { get; set; } = [];

    [Inject] private IStringLocalizer<MissingSecretsHint> Text { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Fields.Count == 0)
        {
            return;
        }

        // Each field is named by its own key, e.g. MissingSecrets_Password, and the names are
        // listed in the order given.
        var named = string.Join(", ", Fields.Select(field => Text["MissingSecrets_" + field].Value));

        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "missing-secrets-hint");
        builder.AddContent(2, Text["MissingSecrets_Needs", named].Value);
        builder.CloseElement();
    }
}
