using System.ComponentModel;

namespace JasperFx.CommandLine.Internal.Conversion;

/// <summary>
/// Text conversions for the member types that the generated parsers don't convert themselves.
/// </summary>
public class Conversions
{
    /// <summary>
    /// A conversion from text to <paramref name="type"/> with the invariant culture, or null when
    /// the type has none.
    /// </summary>
    public Func<string, object?>? FindConverter(Type type)
    {
        var converter = TypeDescriptor.GetConverter(type);
        return converter.CanConvertFrom(typeof(string)) ? converter.ConvertFromInvariantString : null;
    }
}
