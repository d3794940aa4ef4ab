using BriroTor.Contracts.Clusters;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Connections;

/// <summary>
/// Why a cluster refused, said plainly: one sentence per <see cref="ClusterRefusalReason"/>, with the
/// cluster's own detail where the sentence has room for it.
/// </summary>
public sealed class RefusalMessage : ComponentBase
{
    /// <summary>The refusal to word.</summary>
    [Parameter, EditorRequired]
    public required ClusterRefusal Refusal { get; set; }

    [Inject] private IStringLocalizer<RefusalMessage> Text { get; set; } = null!;

    /// <summary>
    /// The sentence for a refusal, for callers that show it inside text of their own. The key is
    /// the reason's name, e.g. <c>Refusal_Unreachable</c>; {0} is the cluster's detail.
    /// </summary>
    public static string Worded(IStringLocalizer<RefusalMessage> text, ClusterRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(text);
        ArgumentNullException.ThrowIfNull(refusal);
        return text["Refusal_" + refusal.Reason, refusal.Detail].Value;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "refusal-message");
        builder.AddAttribute(2, "data-reason", Refusal.Reason.ToString());
        builder.AddContent(3, Worded(Text, Refusal));
        builder.CloseElement();
    }
}
