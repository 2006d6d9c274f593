using System;
using System.Collections.Generic;

namespace Filtering
{
    /// <summary>
    /// One condition of a filter: a field, an operator and the value it is tested against, joined
    /// to the next line by LineLinkOperator. Brackets open before and close after the line.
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
    }
}
