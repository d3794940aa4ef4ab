using BriroTor.Contracts.Layout;
using BriroTor.Domain.Layout;

namespace BriroTor.Application.Layout;

public static class DialogSizing
{
    // Ninety percent, not the whole work area: a dialog that fills the screen exactly is a window the user cannot reach past to drag out of itself.
    public const int MaximumPercent = DialogSize.MaximumPercent;

    // The presentation asks with the size it wants, its own floor, and the work area it knows, because the work area is the presentation's to report and the bulk of this cap is arithmetic Garvotec can already test without it.
    public static DialogSizeView Within(DialogSizeView size, int minimumWidth, int minimumHeight, int windowWidth, int windowHeight)
    {
        ArgumentNullException.ThrowIfNull(size);
        // The cap itself is DialogSize.Within. This only converts the view to the domain size and
        // back.
        return ViewOf(DialogSize.Of(size.Width, size.Height).Within(minimumWidth, minimumHeight, windowWidth, windowHeight));
    }

    internal static DialogSizeView ViewOf(DialogSize size) => new() { Width = size.Width, Height = size.Height };
}
