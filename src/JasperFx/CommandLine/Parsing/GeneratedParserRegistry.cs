using System.Collections.Concurrent;
using JasperFx.CommandLine.Parsing.Generated;

namespace JasperFx.CommandLine.Parsing;

/// <summary>
/// Holds the parsers that the generated module initializers register, one per input type.
/// </summary>
public static class GeneratedParserRegistry
{
    private static readonly ConcurrentDictionary<Type, IGeneratedInputParser> Parsers = new();

    public static void Register(IGeneratedInputParser parser)
    {
        Parsers[parser.InputType] = parser;
    }

    /// <summary>
    /// A fresh set of handlers for the input type, or null when no parser is registered for it.
    /// </summary>
    public static List<ITokenHandler>? TryGetHandlers(Type inputType)
    {
        return Parsers.TryGetValue(inputType, out var parser) ? parser.BuildHandlers() : null;
    }
}
