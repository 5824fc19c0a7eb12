namespace JasperFx.CommandLine.Parsing.Generated;

/// <summary>
/// A flag on a bool member: naming it sets the member to true.
/// </summary>
public sealed class GeneratedBooleanFlag : ITokenHandler
{
    private readonly FlagAliases _aliases;
    private readonly Action<object> _setter;

    public GeneratedBooleanFlag(string memberName, string description, FlagAliases aliases, Action<object> setter)
    {
        MemberName = memberName;
        Description = description;
        _aliases = aliases;
        _setter = setter;
    }

    public string MemberName { get; }
    public string Description { get; }

    public bool Handle(object input, Queue<string> tokens)
    {
        if (!_aliases.Matches(tokens.Peek())) return false;

        tokens.Dequeue();
        _setter(input);
        return true;
    }
}
