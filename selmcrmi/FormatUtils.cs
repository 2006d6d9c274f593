using System;
using System.Globalization;
using selmcrmi.FilteringConfig;

namespace selmcrmi
{
    /// <summary>
    /// Reading dates and times typed in filters, culture-independent ("2020-05-01",
    /// "2020-05-01 23:00", "23:00"); a text that is no date or time throws FormatException. Also
    /// the texts of filter operators.
    /// </summary>
    public static class FormatUtils
    {
        /// <summary>
        /// How dates and times are written for people (alerts, reports, the events browser): a
        /// date, a time, a date with its time; a date and a time joined by DateTimePatternShort;
        /// the other names stand for the same patterns.
        /// </summary>
        public const string DateFormatShort = "yyyy-MM-dd";
        public const string TimeFormatShort = "HH:mm:ss";
        public const string DateFormatLong = "yyyy-MM-dd HH:mm:ss";
        public const string TimeFormatExtraShort = "HH:mm";
        public const string DateFormatExtraLong = "yyyy-MM-dd HH:mm:ss";
        public const string DateTimePatternShort = "{0} {1}";
        public const string FormatDate = DateFormatShort;
        public const string FormatTime = TimeFormatShort;

        public static string FormatNumber(long number)
        {
            return number.ToString("N0");
        }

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

        /// <summary>
        /// The texts the filter dialogs show for the operators, by FieldOperator value. "Not equal
        /// to" is Equal to with the line's NegateResult set.
        /// </summary>
        private static readonly string[] OperatorTexts = { "Equal to", "Less than", "Greater than", "Contains", "Like",
            "Value in list", "occurred", "Matches", "In local range", "In IP range" };

        public static string FormatFieldOperator(FieldOperator fieldOperator)
        {
            return OperatorTexts[(int)fieldOperator];
        }

        /// <summary>
        /// The operator a dialog's text stands for, in any case; an unknown text (also "Not equal
        /// to") is Equal to.
        /// </summary>
        public static FieldOperator FormatFieldOperator(string text)
        {
            int index = Array.FindIndex(OperatorTexts, t => string.Compare(t, text, true) == 0);
            return index < 0 ? FieldOperator.EQUAL : (FieldOperator)index;
        }
    }
}
