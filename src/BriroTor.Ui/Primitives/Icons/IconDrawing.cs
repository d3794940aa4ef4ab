namespace BriroTor.Ui.Primitives.Icons;

/// <summary>SVG-oriented drawing description for a themed Garvotec icon.</summary>
public abstract record class IconDrawing
{
}

/// <summary>Icon drawing whose inline SVG markup is identical in light and dark mode.</summary>
public sealed record SingleIcon : IconDrawing
{
    /// <summary>Gets the complete inline SVG child-element markup for the 24px viewBox.</summary>
    public required string Markup { get; init; }
}

/// <summary>Icon drawing with separate light and dark SVG child-element markup.</summary>
public sealed record ThemedIcon : IconDrawing
{
    /// <summary>Gets the light-mode inline SVG child-element markup for the 24px viewBox.</summary>
    public required string Light { get; init; }

    /// <summary>Gets the dark-mode inline SVG child-element markup for the 24px viewBox.</summary>
    public required string Dark { get; init; }
}
