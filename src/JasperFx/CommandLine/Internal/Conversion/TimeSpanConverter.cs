/*
 * Parses time-span text such as 01:02:03 with the invariant culture, independent of locale.
 */
using System.Globalization;

namespace JasperFx.CommandLine.Internal.Conversion;

public static class TimeSpanConverter
{
    public static TimeSpan GetTimeSpan(string text)
    {
        return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
    }
}
