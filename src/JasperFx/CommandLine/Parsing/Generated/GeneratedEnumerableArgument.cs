/*
 * Collects a run of positional tokens into a new list, converting each one, and stores the list on
 * the member.
 */
namespace JasperFx.CommandLine.Parsing.Generated;

/// <summary>
/// A positional argument with a collection type: takes the tokens up to the next flag.
/// </summary>
public sealed class GeneratedEnumerableArgument<T> : ITokenHandler
{
    private readonly Action<object, List<T>> _setter;
    private readonly Func<string, T> _converter;

    public GeneratedEnumerableArgument(string memberName, string description, Action<object, List<T>> setter,
        Func<string, T> converter)
    {
        MemberName = memberName;
        Description = description;
        _setter = setter;
        _converter = converter;
    }

    public string MemberName { get; }
    public string Description { get; }

    public bool Handle(object input, Queue<string> tokens)
    {
        // A head token starting with a dash is left for a flag handler, so this handler declines
        // it, even a negative number.
        if (tokens.Peek().StartsWith('-')) return false;

        var values = new List<T>();
        while (tokens.Count > 0 && !tokens.Peek().StartsWith('-')) values.Add(_converter(tokens.Dequeue()));
        // Each run stores a fresh list, so a later run of positional tokens after a flag replaces
        // the first run.
        _setter(input, values);
        return true;
    }
}
