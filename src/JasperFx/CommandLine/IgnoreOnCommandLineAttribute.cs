namespace JasperFx.CommandLine;

/// <summary>
/// Keeps a public settable member of an input out of the generated parser.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class IgnoreOnCommandLineAttribute : Attribute
{
}
