namespace BriroTor.Contracts.Connections;

/// <summary>
/// Values are numbered explicitly, so appending a colour leaves existing numbers unchanged.
/// </summary>
public enum ConnectionColor
{
    Amber = 0,
    Rust = 1,
    Olive = 2,
    Grass = 3,
    Ocean = 4,
    Sky = 5,
    Cobalt = 6,
    Violet = 7,
    Plum = 8,
}
