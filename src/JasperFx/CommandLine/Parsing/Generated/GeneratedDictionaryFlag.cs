/*
 * Binds a dictionary flag. The token after the flag is split at its first '=' into a key and a
 * value, and pairs accumulate across repeated uses of the flag.
 */
namespace JasperFx.CommandLine.Parsing.Generated;

/// <summary>
/// A flag on a string-to-string dictionary: each use adds one <c>key=value</c> pair.
/// </summary>
public sealed class GeneratedDictionaryFlag : ITokenHandler
{
    private readonly FlagAliases _aliases;
    private readonly Func<object, IDictionary<string, string>?> _getter;
    private readonly Action<object, IDictionary<string, string>> _setter;

    public GeneratedDictionaryFlag(string memberName, string description, FlagAliases aliases,
        Func<object, IDictionary<string, string>?> getter, Action<object, IDictionary<string, string>> setter)
    {
        MemberName = memberName;
        Description = description;
        _aliases = aliases;
        _getter = getter;
        _setter = setter;
    }

    public string MemberName { get; }
    public string Description { get; }

    public bool Handle(object input, Queue<string> tokens)
    {
        if (!_aliases.Matches(tokens.Peek())) return false;

        var flag = tokens.Dequeue();
        // A flag at the end of the args gets an empty pair, which has no '=' and so reaches the
        // error below.
        var pair = tokens.Count > 0 ? tokens.Dequeue() : "";
        var separator = pair.IndexOf('=');
        if (separator < 0) throw new ArgumentException($"Flag '{flag}' needs a key=value pair, not '{pair}'");

        // The member may start null; the first use creates a dictionary and stores it through the
        // setter, and later uses add to that same one.
        var dictionary = _getter(input);
        if (dictionary == null)
        {
            dictionary = new Dictionary<string, string>();
            _setter(input, dictionary);
        }

        // For example, "x=1=2" gives key "x" and value "1=2"; a repeated key keeps the last value.
        dictionary[pair[..separator]] = pair[(separator + 1)..];
        return true;
    }
}
