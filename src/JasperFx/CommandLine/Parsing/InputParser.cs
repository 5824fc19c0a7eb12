namespace JasperFx.CommandLine.Parsing;

/// <summary>
/// Binds command-line args to an input through the parser the generator registered for it.
/// </summary>
public static class InputParser
{
    /// <summary>
    /// Offers the tokens to the input's handlers in their order until one takes the head token.
    /// A token that no handler takes is a usage error (<see cref="ArgumentException"/>).
    /// </summary>
    public static T Parse<T>(string[] args) where T : new()
    {
        var input = new T();
        var handlers = GeneratedParserRegistry.TryGetHandlers(typeof(T)) ?? new List<ITokenHandler>();
        var tokens = new Queue<string>(args);

        while (tokens.Count > 0)
        {
            if (!handlers.Any(handler => handler.Handle(input, tokens)))
                throw new ArgumentException($"Unknown argument or flag '{tokens.Peek()}'");
        }

        return input;
    }
}
