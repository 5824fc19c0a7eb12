/*
 * Parses date-time text with the invariant culture, independent of the current locale.
 */
using System.Globalization;

namespace JasperFx.CommandLine.Internal.Conversion;

public static class DateTimeConverter
{
    public static DateTime GetDateTime(string text)
    {
        return DateTime.Parse(text, CultureInfo.InvariantCulture);
    }
}
