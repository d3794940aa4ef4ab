namespace BriroTor.Domain.Layout;

/// <summary>
/// How wide and high a dialog asks to be, before it is fitted to the window it opens in with
/// <see cref="Within"/>.
/// </summary>
public sealed record DialogSize
{
    /// <summary>The least length of either side.</summary>
    public const int LeastLength = 1;

    /// <summary>The most a side may take of the window's same side, in percent.</summary>
    public const int MaximumPercent = 90;

    private DialogSize(int width, int height)
    {
        Width = width;
        Height = height;
    }

    /// <summary>The width.</summary>
    public int Width { get; }

    /// <summary>The height.</summary>
    public int Height { get; }

    /// <summary>A size of one's own; no side of less than <see cref="LeastLength"/>.</summary>
    public static DialogSize Of(int width, int height) => new(Math.Max(width, LeastLength), Math.Max(height, LeastLength));

    /// <summary>
    /// Fits this size to a window: each side keeps at most <see cref="MaximumPercent"/> of the window's
    /// same side, rounded down, and at least the given minimum. Returns this size when nothing changes.
    /// </summary>
    public DialogSize Within(int minimumWidth, int minimumHeight, int windowWidth, int windowHeight)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(windowWidth);
        ArgumentOutOfRangeException.ThrowIfNegative(windowHeight);

        var width = Fitted(Width, minimumWidth, windowWidth);
        var height = Fitted(Height, minimumHeight, windowHeight);
        var unchanged = width == Width && height == Height;

        // An unchanged size comes back as the same instance. A changed one passes through Of, so
        // no side drops below LeastLength.
        return unchanged ? this : Of(width, height);
    }

    /// <summary>
    /// The minimum is applied last, so it beats the cap: minimum 200 in a 100-wide window gives
    /// 200. Division rounds down: a 333-wide window caps at 299.
    /// </summary>
    private static int Fitted(int length, int minimum, int window) => Math.Max(Math.Min(length, window * MaximumPercent / 100), minimum);
}
