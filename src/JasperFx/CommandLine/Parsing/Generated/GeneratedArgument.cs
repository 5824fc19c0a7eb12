/*
 * Binds one positional member from a single token, converting it with the supplied converter and
 * writing it through the setter.
 */
using System.Globalization;

namespace JasperFx.CommandLine.Parsing.Generated;

/// <summary>
/// A positional argument: takes one token, once, when it is not a flag. A numeric argument also
/// takes a negative number.
/// </summary>
public sealed class GeneratedArgument<T> : ITokenHandler
{
    private readonly Action<object, T> _setter;
    private readonly Func<string, object?> _converter;
    private readonly bool _isNumeric;
    /// <summary>
    /// Set after the first token is taken, so every later token is passed on to the next handler.
    /// </summary>
    private bool _taken;

    public GeneratedArgument(string memberName, string description, Action<object, T> setter,
        Func<string, object?> converter, bool isEnum = false, bool isNumeric = false)
    {
        MemberName = memberName;
        Description = description;
        _setter = setter;
        _converter = converter;
        _isNumeric = isNumeric;
    }

    public string MemberName { get; }
    public string Description { get; }

    public bool Handle(object input, Queue<string> tokens)
    {
        if (_taken) return false;

        var token = tokens.Peek();
        // A leading dash normally marks a flag, but a numeric argument still takes a token that
        // parses as a number, such as "-5" or "-1.5e3".
        if (token.StartsWith('-') && !(_isNumeric && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
            return false;

        tokens.Dequeue();
        // The converter returns a boxed object, which is cast to the member type T.
        _setter(input, (T)_converter(token)!);
        _taken = true;
        return true;
    }
}
