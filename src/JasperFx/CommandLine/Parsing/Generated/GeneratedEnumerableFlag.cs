/*
 * Binds a collection flag. Every token after the flag, up to the next one starting with a dash or
 * the end, is converted and gathered into a new list.
 */
namespace JasperFx.CommandLine.Parsing.Generated;

/// <summary>
/// A flag with a collection type: the flag, then the values up to the next flag.
/// </summary>
public sealed class GeneratedEnumerableFlag<T> : ITokenHandler
{
    private readonly FlagAliases _aliases;
    private readonly Action<object, List<T>> _setter;
    private readonly Func<string, T> _converter;

    public GeneratedEnumerableFlag(string memberName, string description, FlagAliases aliases,
        Action<object, List<T>> setter, Func<string, T> converter)
    {
        MemberName = memberName;
        Description = description;
        _aliases = aliases;
        _setter = setter;
        _converter = converter;
    }

    public string MemberName { get; }
    public string Description { get; }

    public bool Handle(object input, Queue<string> tokens)
    {
        if (!_aliases.Matches(tokens.Peek())) return false;

        // The flag token itself is dropped; if no value follows it, the member is set to an empty
        // list.
        tokens.Dequeue();
        var values = new List<T>();
        while (tokens.Count > 0 && !tokens.Peek().StartsWith('-')) values.Add(_converter(tokens.Dequeue()));
        // The list replaces the member, so repeating the flag keeps only the last run; for
        // example, "--tags a --tags b" leaves just "b".
        _setter(input, values);
        return true;
    }
}
