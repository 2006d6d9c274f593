using System;
using System.Globalization;

namespace selmcrmi
{
    /// <summary>
    /// The formats in which dates and times are shown and typed (in filters, for example), and
    /// their parsing. Parsing is strict: a text in another form throws FormatException.
    /// </summary>
    public static class FormatUtils
    {
        public const string DateFormat = "yyyy-MM-dd";
        public const string TimeFormat = "HH:mm:ss";
        public const string TimeStampFormat = DateFormat + " " + TimeFormat;

        public static DateTime ParseDate(string text)
        {
            return DateTime.ParseExact(text.Trim(), DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A time of day, on today's date.
        /// </summary>
        public static DateTime ParseTime(string text)
        {
            return DateTime.ParseExact(text.Trim(), TimeFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime ParseTimeStamp(string text)
        {
            return DateTime.ParseExact(text.Trim(), TimeStampFormat, CultureInfo.InvariantCulture);
        }
    }
}
