/*
 * Static helpers for filter editing: copying filters and their lines, mapping a column's TypeCode
 * to a filter field type, checking a filter name against its siblings, turning display text back
 * into stored values, and normalizing typed text for a field type.
 */
using System;
using System.Collections.Generic;
using selmcrmi;
using FilteringConfig = selmcrmi.FilteringConfig;

namespace EventsBrowser.Data
{
    public class FiltersUtils
    {
        public static FilteringConfig.Filter CloneFilter(FilteringConfig.Filter filter)
        {
            // Only Id, Name, Priority and Lines are carried over, and each line is cloned so that
            // editing the copy's lines leaves the original's lines unchanged.
            FilteringConfig.Filter cloned = new FilteringConfig.Filter();
            cloned.Id = filter.Id;
            cloned.Name = filter.Name;
            cloned.Priority = filter.Priority;
            // Cleared first so the new filter's Lines hold only the clones, whatever the
            // constructor put there.
            cloned.Lines.Clear();

            for (int i = 0; i < filter.Lines.Count; ++i)
            {
                cloned.Lines.Add(CloneFilterLine(filter.Lines[i]));
            }

            return cloned;
        }

        public static FilteringConfig.FilterLine CloneFilterLine(FilteringConfig.FilterLine filterLine)
        {
            FilteringConfig.FilterLine lineCloned = new FilteringConfig.FilterLine();
            lineCloned.ClosedBracketsCount = filterLine.ClosedBracketsCount;
            lineCloned.DisplayValue = filterLine.DisplayValue;
            lineCloned.FieldName = filterLine.FieldName;
            lineCloned.DisplayName = filterLine.DisplayName;
            lineCloned.FieldOperator = filterLine.FieldOperator;
            lineCloned.FieldType = filterLine.FieldType;
            lineCloned.LineLinkOperator = filterLine.LineLinkOperator;
            lineCloned.NegateResult = filterLine.NegateResult;
            lineCloned.OpenedBracketsCount = filterLine.OpenedBracketsCount;
            lineCloned.SubFieldName = filterLine.SubFieldName;
            lineCloned.SubFieldType = filterLine.SubFieldType;
            lineCloned.StringValue = filterLine.StringValue;

            // The copy gets its own list, so adding to it leaves the source unchanged; a null
            // ListValue stays at the new line's default.
            if (filterLine.ListValue != null)
            {
                lineCloned.ListValue = new List<string>();
                lineCloned.ListValue.AddRange(filterLine.ListValue);
            }

            lineCloned.IntervalValue = filterLine.IntervalValue;

            return lineCloned;
        }
        /// <summary>
        /// Returns the list it was given, unchanged.
        /// </summary>
        public static List<FilteringConfig.Filter> RedoFiltersIndexes(List<FilteringConfig.Filter> colorFilters)
        {
            return colorFilters;
        }
        public static void AddNewQuery(FilteringConfig.Filter filter, DbStructure.LogType logType, bool topLevel)
        {
        }


        public static void UpdateQuery(FilteringConfig.Filter filter)
        {
        }

        public static void DeleteQuery(FilteringConfig.Filter filter)
        {
        }

        /// <summary>
        /// The name is lowercased first, so Date and DATE both give FieldType.Date. Every integer
        /// type code maps to Integer and Double maps to Real; any other code, such as Single or
        /// Decimal, falls back to String.
        /// </summary>
        public static FilteringConfig.FieldType GetFieldType(FilteringConfig.ColumnInfo colInfo)
        {
            string name = colInfo.Name.ToLowerInvariant();
            switch (colInfo.Type)
            {
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return FilteringConfig.FieldType.Integer;
                case TypeCode.String:
                    return FilteringConfig.FieldType.String;
                case TypeCode.DateTime:
                    if (name == "date")
                    {
                        return FilteringConfig.FieldType.Date;
                    }
                    else if (name == "time")
                    {
                        return FilteringConfig.FieldType.Time;
                    }
                    return FilteringConfig.FieldType.DateTime;
                case TypeCode.Double:
                    return FilteringConfig.FieldType.Real;
                default:
                    return FilteringConfig.FieldType.String;
            }
        }

        // Test to see if filter name already exists
        // this check has to look at all other filters
        // that are on the same "level"
        // if parentFilter == null iterate all top level filter names
        public static bool ExistsFilterName(FilteringConfig.Filter parentFilter, string filterName)
        {
            bool exists = false;
            try
            {

                if (parentFilter != null)
                { 
                    foreach (FilteringConfig.Filter filter in parentFilter.SubFilters)
                    {
                        // The comparison is case-sensitive, so Alerts and alerts count as
                        // different names.
                        if (string.Compare(filter.Name, filterName, false) == 0)
                        {
                            exists = true;
                            break;
                        }
                    }
                }
                else
                {

                    // root:
                    foreach (string key in FilteringConfig.FilteringConfig.QueryFilters.Keys)
                    {
                        if (string.Compare(filterName, FilteringConfig.FilteringConfig.QueryFilters[key].Name, false) == 0)
                        {
                            exists = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }
            return exists;
        }

        /// <summary>
        /// Reverse lookup from display text to the stored key, taking the first match in ValuesMap
        /// order and returning an empty string when none matches. With wholeWord the text must
        /// equal the entry ignoring case; otherwise it need only be contained in it, so with the
        /// importance map a search for l matches Unclassified and gives 0.
        /// </summary>
        public static string GetValueForDefaultField(FilteringConfig.DisplayValues displayValues, string displayValue,
            bool wholeWord)
        {
            foreach (FilteringConfig.StringPair pair in displayValues.ValuesMap)
            {
                if ((String.Compare(pair.Value, displayValue, true) == 0 && wholeWord == true) ||
                     (pair.Value.ToLowerInvariant().Contains(displayValue.ToLowerInvariant()) && !wholeWord))
                {
                    return pair.Key;
                }
            }
            return "";
        }

        /// <summary>
        /// Normalizes typed text for a field type, and returns an empty string when it does not
        /// parse. Date must match the current culture's short date pattern exactly and keeps the
        /// text as typed; the other kinds are reformatted, so an Integer of 42 with surrounding
        /// spaces becomes 42. String and other kinds pass through unchanged.
        /// </summary>
        public static string VerifyFieldValue(String value, FilteringConfig.FieldType fieldType)
        {
            DateTime dt;
            long lValue;
            double dValue;           

            switch (fieldType)
            {
                case FilteringConfig.FieldType.Date:
                    try
                    {
                        dt = DateTime.ParseExact(value, "d", null);
                        return value;
                    }
                    catch
                    {
                        return "";
                    }
                case FilteringConfig.FieldType.Time:
                    if (!DateTime.TryParse(value, out dt))
                        return "";
                    return dt.ToLongTimeString();
                case FilteringConfig.FieldType.DateTime:
                    if (!DateTime.TryParse(value, out dt))
                        return "";
                    return dt.ToString();
                case FilteringConfig.FieldType.Integer:
                    if (!long.TryParse(value, out lValue))
                        return "";
                    return lValue.ToString();
                case FilteringConfig.FieldType.Real:
                    if (!double.TryParse(value, out dValue))
                        return "";
                    return dValue.ToString();

                default:
                    return value;

            }
        }
    }

    
}
