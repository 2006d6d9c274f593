using System;
using System.Collections.Generic;
using Filtering;

namespace selmcrmi.FilteringConfig
{
    /// <summary>
    /// One condition of a filter: a field, an operator and the value it is tested against, joined
    /// to the next line by LineLinkOperator. Brackets open before and close after the line.
    /// DisplayName and DisplayValue are what the user saw and typed (a column's caption, a value's
    /// text); the event database reads only FieldName and the values.
    /// </summary>
    [Serializable]
    public class FilterLine
    {
        public string FieldName { get; set; }
        public FieldOperator FieldOperator { get; set; }
        public FieldType FieldType { get; set; }

        /// <summary>
        /// The value for the comparing operators, as text; EQ_TO_SET reads ListValue and INTERVAL
        /// reads IntervalValue instead.
        /// </summary>
        public string StringValue { get; set; }
        public List<string> ListValue { get; set; }
        public TimeInterval IntervalValue { get; set; }

        public bool NegateResult { get; set; }
        public LineLinkOperator LineLinkOperator { get; set; }
        public int OpenedBracketsCount { get; set; }
        public int ClosedBracketsCount { get; set; }

        public string DisplayName { get; set; }
        public string DisplayValue { get; set; }
        public string SubFieldName { get; set; }
        public FieldType SubFieldType { get; set; }

        /// <summary>
        /// The line as text, e.g. "(importance Equal to High) AND"; the last line of a filter
        /// leaves out its link.
        /// </summary>
        public string GetDisplayValue(bool isLast)
        {
            string text = new string('(', OpenedBracketsCount)
                + (string.IsNullOrEmpty(DisplayName) ? FieldName : DisplayName) + " "
                + (NegateResult ? "not " : "") + FormatUtils.FormatFieldOperator(FieldOperator) + " "
                + (string.IsNullOrEmpty(DisplayValue) ? StringValue : DisplayValue)
                + new string(')', ClosedBracketsCount);
            return isLast ? text : text + " " + new[] { "AND", "OR", "AND NOT", "OR NOT" }[(int)LineLinkOperator];
        }
    }
}
