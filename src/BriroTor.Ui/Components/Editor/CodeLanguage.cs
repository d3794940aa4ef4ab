namespace BriroTor.Ui.Components.Editor;

/// <summary>
/// The language a <see cref="CodeEditor"/> reads its text in.
/// </summary>
public enum CodeLanguage
{
    Json = 0,
    PlainText = 1,
}
