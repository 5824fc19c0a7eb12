namespace JasperFx.CommandLine;

/// <summary>
/// Names the flag of an input member instead of the name derived from the member, and makes the
/// member a flag whatever its name. The source generator reads the constructor arguments by type
/// and the properties as named arguments.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class FlagAliasAttribute : Attribute
{
    public FlagAliasAttribute(string longAlias, char oneLetterAlias)
    {
        LongAlias = longAlias;
        OneLetterAlias = oneLetterAlias;
    }

    public FlagAliasAttribute(string longAlias, bool longAliasOnly)
    {
        LongAlias = longAlias;
        LongAliasOnly = longAliasOnly;
    }

    public FlagAliasAttribute(char oneLetterAlias)
    {
        OneLetterAlias = oneLetterAlias;
    }

    /// <summary>
    /// The long form, without the leading <c>--</c>.
    /// </summary>
    public string? LongAlias { get; set; }

    /// <summary>
    /// The short form, without the leading <c>-</c>.
    /// </summary>
    public char OneLetterAlias { get; set; }

    /// <summary>
    /// True when only the long form is accepted.
    /// </summary>
    public bool LongAliasOnly { get; set; }
}
