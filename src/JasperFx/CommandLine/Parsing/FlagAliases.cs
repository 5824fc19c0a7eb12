namespace JasperFx.CommandLine.Parsing;

/// <summary>
/// The tokens that name a flag, such as <c>--log-level</c> and <c>-l</c>.
/// </summary>
public sealed class FlagAliases
{
    public string LongForm { get; set; } = "";
    public string ShortForm { get; set; } = "";
    public bool LongFormOnly { get; set; }

    /// <summary>
    /// True when the token is the long form, or the short form while that is allowed.
    /// </summary>
    public bool Matches(string token)
    {
        return token == LongForm || (!LongFormOnly && token == ShortForm);
    }
}
