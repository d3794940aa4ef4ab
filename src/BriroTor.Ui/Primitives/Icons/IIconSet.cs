namespace BriroTor.Ui.Primitives.Icons;

/// <summary>The icons the interface draws, looked up by name (e.g. <c>general/search</c>).</summary>
public interface IIconSet
{
    /// <summary>The drawing of a named icon; null when the set has no icon by that name.</summary>
    IconDrawing? Find(string name);
}
