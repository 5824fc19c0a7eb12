namespace JasperFx.CommandLine;

/// <summary>
/// Describes an input member. The source generator reads the text from the constructor argument
/// and hands it to the member's token handler; without it the handler carries the member name.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class DescriptionAttribute : Attribute
{
    public DescriptionAttribute(string description)
    {
    }
}
