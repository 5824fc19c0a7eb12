namespace JasperFx.CommandLine.Parsing;

/// <summary>
/// Binds one member of an input from the command-line tokens.
/// </summary>
public interface ITokenHandler
{
    string MemberName { get; }
    string Description { get; }

    /// <summary>
    /// Takes the head token, with its values, and sets the member on <paramref name="input"/> when
    /// the token is this handler's; otherwise leaves the queue alone and returns false.
    /// </summary>
    bool Handle(object input, Queue<string> tokens);
}
