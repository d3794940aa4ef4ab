namespace BriroTor.Ui.Components.Feedback;

/// <summary>
/// The variant of a <see cref="Banner"/>; its lowercased name is the CSS class suffix
/// (<c>banner-warning</c>). Warning is zero, the default.
/// </summary>
public enum BannerKind
{
    Warning = 0,
    Info = 1,
    Error = 2,
}
