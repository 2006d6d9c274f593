using System;
using System.Collections.Generic;

namespace Filtering
{
    [Serializable]
    public class Filter
    {
        public Filter()
        {
            Lines = new List<FilterLine>();
        }

        public List<FilterLine> Lines { get; set; }

        /// <summary>
        /// The filter's lines in order, in a new list.
        /// </summary>
        public List<FilterLine> GetAllLines()
        {
            return new List<FilterLine>(Lines);
        }

        /// <summary>
        /// Copies every line, and each line's value list, so that changing the copies (their
        /// bracket counts, say) leaves the given lines as they were.
        /// </summary>
        public static List<FilterLine> CloneLines(List<FilterLine> lines)
        {
            List<FilterLine> clones = new List<FilterLine>(lines.Count);
            foreach (FilterLine line in lines)
            {
                FilterLine clone = new FilterLine();
                clone.FieldName = line.FieldName;
                clone.FieldOperator = line.FieldOperator;
                clone.FieldType = line.FieldType;
                clone.StringValue = line.StringValue;
                clone.ListValue = line.ListValue != null ? new List<string>(line.ListValue) : null;
                clone.IntervalValue = line.IntervalValue;
                clone.NegateResult = line.NegateResult;
                clone.LineLinkOperator = line.LineLinkOperator;
                clone.OpenedBracketsCount = line.OpenedBracketsCount;
                clone.ClosedBracketsCount = line.ClosedBracketsCount;
                clones.Add(clone);
            }
            return clones;
        }
    }
}
