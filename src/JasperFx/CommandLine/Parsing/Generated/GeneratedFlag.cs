/*
 * Binds a single-valued flag: the matching flag token and the one token after it, converted and
 * stored through the setter.
 */
namespace JasperFx.CommandLine.Parsing.Generated;

/// <summary>
/// A flag with a single value: the flag, then the token after it.
/// </summary>
public sealed class GeneratedFlag<T> : ITokenHandler
{
    private readonly FlagAliases _aliases;
    private readonly Action<object, T> _setter;
    private readonly Func<string, object?> _converter;

    public GeneratedFlag(string memberName, string description, FlagAliases aliases, Action<object, T> setter,
        Func<string, object?> converter, bool isEnum = false)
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

        var flag = tokens.Dequeue();
        // A flag at the end of the args has no value, and the error names the flag as it was
        // typed, such as "--name".
        if (tokens.Count == 0) throw new ArgumentException($"No value given for flag '{flag}'");

        // The next token is taken as the value even when it starts with a dash, and naming the
        // flag again overwrites the earlier value.
        _setter(input, (T)_converter(tokens.Dequeue())!);
        return true;
    }
}
