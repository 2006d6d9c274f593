using System;
using System.Globalization;

namespace selmcrmi
{
    /// <summary>
    /// Reading dates and times typed in filters, culture-independent ("2020-05-01",
    /// "2020-05-01 23:00", "23:00"); a text that is no date or time throws FormatException.
    /// </summary>
    public static class FormatUtils
    {
        public static DateTime ParseDate(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A time alone falls on today's date.
        /// </summary>
        public static DateTime ParseTime(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        public static DateTime ParseTimeStamp(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
