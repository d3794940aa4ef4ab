using System.Text;

namespace BriroTor.Infrastructure.Connections.Imports;

/// <summary>
/// The one login module a <c>sasl.jaas.config</c> line names, the way a Java client reads it:
/// the module's class, its control flag, then <c>name=value</c> options up to the <c>;</c>. A
/// value is a bare word or a double-quoted text whose backslash escapes the next character.
/// </summary>
internal sealed record JaasConfig
{
    /// <summary>The class name without its package, e.g. <c>PlainLoginModule</c>.</summary>
    public required string ModuleName { get; init; }

    /// <summary>The options by name; a later option of the same name wins.</summary>
    public required IReadOnlyDictionary<string, string> Options { get; init; }

    /// <summary>The module of the line, or null when there is no line or it names no module.</summary>
    public static JaasConfig? Parse(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        var at = 0;
        var module = Word(text, ref at);
        if (module.Length == 0)
        {
            return null;
        }

        // The control flag (required, optional, ...) says nothing a client acts on.
        Word(text, ref at);

        var options = new Dictionary<string, string>(StringComparer.Ordinal);
        while (true)
        {
            SkipBlanks(text, ref at);
            if (at >= text.Length || text[at] == ';')
            {
                break;
            }

            var name = Word(text, ref at);
            SkipBlanks(text, ref at);
            // An option without '=' ends the reading: what follows cannot be told apart.
            if (name.Length == 0 || at >= text.Length || text[at] != '=')
            {
                break;
            }

            at++;
            SkipBlanks(text, ref at);
            options[name] = at < text.Length && text[at] == '"' ? Quoted(text, ref at) : Word(text, ref at);
        }

        return new JaasConfig { ModuleName = module[(module.LastIndexOf('.') + 1)..], Options = options };
    }

    private static void SkipBlanks(string text, ref int at)
    {
        while (at < text.Length && char.IsWhiteSpace(text[at]))
        {
            at++;
        }
    }

    /// <summary>A run of characters up to a blank, '=', ';' or '"'.</summary>
    private static string Word(string text, ref int at)
    {
        SkipBlanks(text, ref at);
        var start = at;
        while (at < text.Length && !char.IsWhiteSpace(text[at]) && text[at] is not ('=' or ';' or '"'))
        {
            at++;
        }

        return text[start..at];
    }

    /// <summary>A double-quoted value; an unclosed quote runs to the end of the line.</summary>
    private static string Quoted(string text, ref int at)
    {
        var value = new StringBuilder();
        for (at++; at < text.Length && text[at] != '"'; at++)
        {
            if (text[at] == '\\' && at + 1 < text.Length)
            {
                at++;
            }

            value.Append(text[at]);
        }

        at = Math.Min(at + 1, text.Length);
        return value.ToString();
    }
}
