using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace selmcrmi.FilteringConfig
{
    /// <summary>
    /// A named set of filter lines: a query of the events browser (with its sub-queries), a colour
    /// rule, a rule's conditions or a user's events filter. Stored as XML (XmlSerializer).
    /// </summary>
    [Serializable]
    public class Filter
    {
        public Filter()
        {
            Id = Guid.NewGuid();
            Name = "";
            Lines = new List<FilterLine>();
            SubFilters = new List<Filter>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Orders filters of one level (queries in the browser's tree, colour rules); lower first.
        /// </summary>
        public int Priority { get; set; }

        public List<FilterLine> Lines { get; set; }
        public List<Filter> SubFilters { get; set; }

        /// <summary>
        /// What a user of the filter keeps with it at run time (a rule's compiled evaluator); not
        /// stored.
        /// </summary>
        [XmlIgnore]
        public object UserData { get; set; }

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
                clone.DisplayName = line.DisplayName;
                clone.DisplayValue = line.DisplayValue;
                clone.SubFieldName = line.SubFieldName;
                clone.SubFieldType = line.SubFieldType;
                clones.Add(clone);
            }
            return clones;
        }
    }
}
