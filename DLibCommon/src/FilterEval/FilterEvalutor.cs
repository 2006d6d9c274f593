/*
 * Builds a row filter over one table from a list of filter lines and evaluates it row by row.
 * FilterEvaluator picks an expression by line count and resolves field names to column numbers,
 * adding a dynamic String column to the table for any unknown name. FilterSimpleExpression's
 * Initialize resolves its column, adjusts the field type from the column's subtype and parses the
 * line's value once. Its Evaluate then compares each row's value with that parsed value by
 * operator, searches all columns for the "*" field, and applies negation last. Calls must go
 * constructor, Initialize, then IsMatch.
 */
using System;
using System.Collections.Generic;
using DLibCommon.Row;
using DLibCommon.Meta;
using DLibCommon.Interfaces;
using Filtering;
using DLibCommon.FilterEval;

namespace DLibCommon.FilterEval
{
    public class FilterEvaluator
    {
        /// <summary>
        /// Keeps both the table and its Info; m_tableInfo is read from the table again whenever
        /// GetColumnNumber adds a column.
        /// </summary>
        public FilterEvaluator(IDTable table)
        {
            m_table      = table;
            m_tableInfo  = table.Info;
        }

        /// <summary>
        /// Initialize must run first, because m_expression stays null until it does; the whole
        /// result, negation included, comes from the expression built there.
        /// </summary>
        public bool IsMatch(DataRow row)
        {
            return m_expression.Evaluate(row);
        }

        /// <summary>
        /// Picks the expression by line count: no lines gives a plain FilterExpression, one line a
        /// FilterSimpleExpression, and two or more a FilterCompoundExpression that receives the
        /// whole list. Each call replaces the previous expression.
        /// </summary>
        public void Initialize(List<FilterLine> lines)
        {
            switch(lines.Count)
            {
                case 0:
                    m_expression = new FilterExpression();
                    break;
                case 1:
                    // Expressions receive this evaluator so that their Initialize can resolve
                    // field names through GetColumnNumber and GetColumnInfo.
                    FilterSimpleExpression expression = new FilterSimpleExpression(this);
                    expression.Initialize(lines[0]);
                    m_expression = expression;
                    break;
                default:
                    FilterCompoundExpression compound = new FilterCompoundExpression(this);
                    compound.Initialize(lines);
                    m_expression = compound;
                    break;
            }
        }

        /// <summary>
        /// An unknown name is created on the table as a dynamic, non-flat String column, so every
        /// name a filter uses ends up as a column. Simple expressions call this from Initialize, so
        /// building a filter can change the table's metadata.
        /// </summary>
        public short GetColumnNumber(string columnName)
        {
            if(!m_tableInfo.HasCol(columnName))
            {
                m_table.AddDynamicColumn(columnName, System.TypeCode.String, false);
                // Reads Info again so that the lookup below uses the table's current metadata
                // after the column was added.
                m_tableInfo = m_table.Info;
            }
            // If the name still cannot be found, GetColNoByName logs the failure and returns
            // short.MaxValue.
            return(m_tableInfo.GetColNoByName(columnName));
        }

        /// <summary>
        /// Only an upper bound is checked. For the short.MaxValue of a failed lookup the check
        /// fails unless the table has more than 32767 columns, so null comes back. AdjustFieldType
        /// then throws on that null, and the simple expression's Initialize falls into its catch.
        /// </summary>
        public DColInfo GetColumnInfo(short colNo)
        {
            if(m_tableInfo.Columns.Count > colNo)
            {
                return m_tableInfo.Columns[colNo];
            }
            LANDETROLog.LogError("Invalid column info requested {0}", colNo);
            return null;
        }

        public FilterExpression Expression
        {
            get
            {
                return m_expression;
            }
        }

        private FilterExpression m_expression;
        private IDTable          m_table;
        private DTableInfo       m_tableInfo;
    }

    /// <summary>
    /// Holds one filter line in parsed form. Until Initialize runs, m_op is the -1 sentinel, so the
    /// operator switch in Evaluate yields false.
    /// </summary>
    public class FilterSimpleExpression : FilterExpression
    {
        public FilterSimpleExpression(FilterEvaluator evaluator) 
        { 
            Evaluator = evaluator; 
        }

        /// <summary>
        /// Only a DateTime column with a Date or Time subtype overrides the type from the line; any
        /// other column or subtype keeps line.FieldType. It must run after m_fieldType is set from
        /// the line, or that assignment would undo it.
        /// </summary>
        private void AdjustFieldType()
        {
            if(m_colInfo.Type == System.TypeCode.DateTime)
            {
                switch (m_colInfo.SubType)
                {
                    case SubTypeCode.Date:
                        m_fieldType = FieldType.DATE;
                        break;
                    case SubTypeCode.Time:
                        m_fieldType = FieldType.TIME;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Any exception, such as a failed number or date parse, is logged and swallowed, and the
        /// expression then matches no row, negated or not.
        /// </summary>
        public void Initialize(FilterLine line)
        {
            try
            {
                // m_line is stored first because the NegateResult setter below writes through to
                // it.
                m_line = line;

                m_op = line.FieldOperator;
                m_fieldName = line.FieldName.ToLowerInvariant();
                m_fieldIndex = Evaluator.GetColumnNumber(m_fieldName);
                m_colInfo = Evaluator.GetColumnInfo(m_fieldIndex);
                m_fieldType = line.FieldType;

                NegateResult = line.NegateResult;

                m_lineLinkOp = line.LineLinkOperator;

                AdjustFieldType();
                
                // Only the five comparison operators parse StringValue, and they do so by the
                // adjusted field type. An INT line with "42" stores the long 42, and a failed
                // parse throws into the catch. A field type with no case here leaves m_value null.
                switch (line.FieldOperator)
                {

                    case FieldOperator.EQUAL:
                    case FieldOperator.CONTAINS:
                    case FieldOperator.GREATER_THAN:
                    case FieldOperator.LESS_THAN:
                    case FieldOperator.LIKE:
                        switch (m_fieldType)
                        {
                            case FieldType.INT:
                                m_value = long.Parse(line.StringValue);
                                break;
                            case FieldType.DOUBLE:
                                m_value = double.Parse(line.StringValue);
                                break;
                            case FieldType.STRING:
                                m_value = line.StringValue.ToLowerInvariant();
                                if (FieldOperator.LIKE == line.FieldOperator)
                                {
                                    // The value is already lowercased, and "%" is rewritten to
                                    // "*", so "ab%" is stored as "ab*" before FilterApi.Like sees
                                    // it.
                                    m_value = ((string)m_value).Replace("%", "*");
                                }
                                break;
                            case FieldType.DATE:
                                m_value = FilterApi.ParseDate(line.StringValue);
                                break;
                            case FieldType.TIME:
                                m_value = FilterApi.ParseTime(line.StringValue);
                                break;
                            case FieldType.TIMESTAMP:
                                m_value = FilterApi.ParseTimeStamp(line.StringValue);
                                break;
                        }
                        break;
                    // Set members are lowercased to match the lowercased row value in Evaluate. A
                    // null ListValue leaves the set empty, so no row matches unless the line is
                    // negated.
                    case FieldOperator.EQ_TO_SET:
                        m_setVal = new List<string>();
                        if(null != line.ListValue)
                        {
                            foreach(string curr in line.ListValue)
                            {
                                m_setVal.Add(curr.ToLowerInvariant());
                            }
                        }
                        break;
                    case FieldOperator.INTERVAL:
                        m_intervalVal = line.IntervalValue;
                        break;
                }
            }
            catch(Exception exception)
            {
                LANDETROLog.LogException(exception);
                // No case in Evaluate handles the -1 operator, so each row yields false. Negation
                // is cleared on the base only, which leaves the stored line's flag as it was and
                // never touches m_line, which is null when line was null.
                m_op = (FieldOperator)(-1);
                base.NegateResult = false;
            }
        }

        /// <summary>
        /// Stands in for a column the row lacks, typed by m_fieldType: DateTime.MinValue for DATE,
        /// TIME and TIMESTAMP, 0 for INT and DOUBLE, and an empty string for STRING. It is built
        /// once, and the same instance is returned after that. IsEmpty marks it so that EQUAL can
        /// tell a missing number from a real zero.
        /// </summary>
        public DataValue CreateEmptyValue()
        {
            if (null == m_emptyValue)
            {
                switch (m_fieldType)
                {
                    case FieldType.DATE:
                        m_emptyValue = new DataValue(DateTime.MinValue);
                        break;
                    case FieldType.INT:
                        m_emptyValue = new DataValue(0L);
                        break;
                    case FieldType.DOUBLE:
                        m_emptyValue = new DataValue(0.0);
                        break;
                    case FieldType.STRING:
                        m_emptyValue = new DataValue("");
                        break;
                    case FieldType.TIMESTAMP:
                        m_emptyValue = new DataValue(DateTime.MinValue);
                        break;
                    case FieldType.TIME:
                        m_emptyValue = new DataValue(DateTime.MinValue);
                        break;
                    default:
                        LANDETROLog.LogError("Invalid type in create empty value, something is very wrong!!!");
                        break;
                }

                m_emptyValue.IsEmpty = true;
            }

            return m_emptyValue;
        }

        public override bool Evaluate(DataRow row)
        {
            bool returnValue = false;
            // A row without the column is compared through the empty value, so a missing DATE
            // counts as DateTime.MinValue and lies before any later filter date.
            DataValue v = row.HasCol(m_fieldIndex) ? row.GetValue(m_fieldIndex) : CreateEmptyValue();

            switch (m_op)
            {
                case FieldOperator.CONTAINS:
                    if(v.IsString)
                    {
                        returnValue = ((string)v).ToLowerInvariant().Contains((string)m_value);
                    }
                    else
                    {
                        returnValue = false;
                    }
                    break;
                case FieldOperator.EQUAL:
                    switch (m_fieldType)
                    {
                        case FieldType.STRING:
                            v = ((string)v).ToLowerInvariant();
                            returnValue = (v == m_value);
                            break;
                        case FieldType.INT:
                        case FieldType.DOUBLE:
                            // A missing number never equals a filter of 0. With "= 0", a row
                            // lacking the column gets the empty 0 but returns false, while a row
                            // holding 0 returns true.
                            if (v.IsEmpty && (0 == m_value))
                            {
                                returnValue = false;
                            }
                            else
                            {
                                returnValue = (v == m_value);
                            }

                            break;
                        // DATE compares only the calendar day and TIME only the time of day, here
                        // and in GREATER_THAN and LESS_THAN. TIMESTAMP falls to the default and
                        // compares the full value.
                        case FieldType.DATE:
                        {
                            DateTime curDate = (DateTime)v;
                            returnValue = (curDate.Date == ((DateTime)m_value).Date);
                        }
                            break;

                        case FieldType.TIME:
                        {
                            DateTime curTime = (DateTime)v;
                            returnValue = (curTime.TimeOfDay == ((DateTime)m_value).TimeOfDay);
                        }
                            break;

                        default:
                            returnValue = (v == m_value);
                            break;
                    }

                    break;

                case FieldOperator.GREATER_THAN:
                {
                    switch (m_fieldType)
                    {
                        // The row string is lowercased, and m_value was lowercased in Initialize,
                        // so the ordering ignores case.
                        case FieldType.STRING:
                            v = ((string)v).ToLowerInvariant();
                            returnValue = (v > m_value);
                            break;

                        case FieldType.DATE:
                        {
                            DateTime curDate = (DateTime)v;
                            returnValue = (curDate.Date > ((DateTime)m_value).Date);
                        }
                        break;

                        case FieldType.TIME:
                        {
                            DateTime curTime = (DateTime)v;
                            returnValue = (curTime.TimeOfDay > ((DateTime)m_value).TimeOfDay);
                        }
                        break;

                        default:
                            returnValue = (v > m_value);
                            break;
                    }
                }
                break;

                case FieldOperator.LESS_THAN:
                    switch (m_fieldType)
                    {
                        case FieldType.STRING:
                            v = ((string)v).ToLowerInvariant();
                            returnValue = (v < m_value);
                            break;
                        
                        case FieldType.DATE:
                        {
                            DateTime curDate = (DateTime)v;
                            returnValue = (curDate.Date < ((DateTime)m_value).Date);
                        }
                        break;
                        
                        case FieldType.TIME:
                        {
                            DateTime curTime = (DateTime)v;
                            returnValue = (curTime.TimeOfDay < ((DateTime)m_value).TimeOfDay);
                        }
                        break;

                        default:
                            returnValue = (v < m_value);
                            break;
                    }
                    
                    break;

                case FieldOperator.LIKE:

                    // Both sides must be strings, so a LIKE line of a non-string type, which
                    // stores a parsed non-string value, never matches.
                    if(v.IsString && m_value.IsString)
                    {
                        returnValue = FilterApi.Like((string)v, (string)m_value);
                    }
                    else
                    {
                        returnValue = false;
                    }

                    break;

                // Interval tests read the row value as a DateTime and measure it against the
                // current UTC time.
                case FieldOperator.INTERVAL:
                {
                    DateTime curDate = (DateTime)v;
                    DateTime now = DateTime.UtcNow;
                    switch (m_intervalVal)
                    {
                        case TimeInterval.LAST_SIX_MONTHS:

                            TimeSpan span = (now - (DateTime)v);
                            // The window is six calendar months, counted back from now.
                            returnValue = (curDate >= now.AddMonths(-6));

                            break;
                        // Matches any value at most 604800 seconds (7 × 24 × 3600) before now; a
                        // future value gives a negative span and also matches.
                        case TimeInterval.LAST_WEEK:

                            TimeSpan spanWeek = (now - (DateTime)v);
                            returnValue = (spanWeek.TotalSeconds <= 7 * 24 * 3600);

                            break;
                        // Means the previous calendar month; in January it wraps to month 12 of
                        // the previous year.
                        case TimeInterval.LAST_MONTH:

                            if (now.Month > 1)
                            {
                                returnValue = (curDate.Year == now.Year) && (curDate.Month == (now.Month - 1));
                            }
                            else
                            {
                                returnValue = (curDate.Year == (now.Year - 1)) && (curDate.Month == 12);
                            }

                            break;

                        case TimeInterval.THIS_MONTH:

                            returnValue = (curDate.Year == now.Year) && (curDate.Month == now.Month);

                            break;

                        case TimeInterval.THIS_YEAR:

                            returnValue = (curDate.Year == now.Year);

                            break;

                        case TimeInterval.TODAY:

                            returnValue = curDate.Date == now.Date;

                            break;

                        // Only the date parts are compared, so any time on the day before today
                        // gives a span of exactly one day.
                        case TimeInterval.YESTERDAY:

                            TimeSpan daySpan = (now.Date - curDate.Date);
                            returnValue = (daySpan.Days == 1);

                            break;

                        default:

                            returnValue = false;

                            break;
                    }
                }

                break;

                // The row value is cast to a string and lowercased to match the lowercased set
                // built in Initialize.
                case FieldOperator.EQ_TO_SET:

                    returnValue = m_setVal.Contains(((string)v).ToLowerInvariant());

                    break;

                default:
                    returnValue = false;
                    break;
            }

            // A "*" field searches every column of the row for string-valued filters and for sets.
            // The loop stops at the first column that yields true. A column the operator skips for
            // its type keeps the result left by the column before it, starting from the switch
            // above.
            if ("*" == m_fieldName && (FieldOperator.EQ_TO_SET == m_op || (null != m_value && m_value.IsString)))
            {
                long val;
                // Integer columns are only compared when the value parses as a number.
                bool isNumber = long.TryParse(null != m_value ? (string)m_value : null, out val);

                foreach (string curr in row.ColNameToValuesMap.Keys)
                {
                    v = row.GetValue(curr);

                    switch (m_op)
                    {
                        case FieldOperator.CONTAINS:
                        {
                            if(v.IsString)
                            {
                                returnValue = ((string)v).ToLowerInvariant().Contains((string)m_value);
                            }
                        }
                        break;
                        case FieldOperator.EQUAL:
                            if(v.IsString)
                            {
                                v = ((string)v).ToLowerInvariant();
                                returnValue = (v == m_value);
                            }

                            // An integer column is compared with the value read as a number, and
                            // the search goes on to later columns when it does not match.
                            if(v.IsInteger)
                            {
                                returnValue = isNumber && (v == val);
                            }

                            break;

                        case FieldOperator.LIKE:
                            if(v.IsString)
                            {
                                returnValue = FilterApi.Like((string)v, (string)m_value);
                            }
                            break;

                        case FieldOperator.EQ_TO_SET:
                            if(v.IsString)
                            {
                                returnValue = m_setVal.Contains(((string)v).ToLowerInvariant());
                            }
                            break;

                        default:
                            break;
                    }

                    if(returnValue)
                    {
                        break;
                    }
                }
            }

            // Negation is applied last, so a negated "*" filter is true when the search ended
            // without a match.
            if (NegateResult)
            {
                returnValue = !returnValue;
            }

            return returnValue;
        }

        public override LineLinkOperator GetLineLinkOperator()
        {
            return m_lineLinkOp;
        }
        public override void SetLineLinkOperator(LineLinkOperator lineLinkOp)
        {
            m_lineLinkOp = lineLinkOp;
        }
        /// <summary>
        /// Wraps the single stored line, which carries the current negation through the
        /// NegateResult setter.
        /// </summary>
        public override List<FilterLine> GetFilterLines()
        {
            return new List<FilterLine>(new[]{m_line});
        }

        public FilterLine Line
        {
            get 
            { 
                return m_line; 
            }
        }
        /// <summary>
        /// The setter keeps the stored FilterLine's flag in step with the expression, so
        /// GetFilterLines reports the negation in force; it requires m_line to be set.
        /// </summary>
        public override bool NegateResult
        {
            get
            {
                return base.NegateResult;
            }
            set
            {
                m_line.NegateResult = value;
                base.NegateResult = value;
            }
        }

        private string        m_fieldName = "";
        /// <summary>
        /// short.MaxValue is the same value that GetColNoByName returns for an unknown name.
        /// </summary>
        private short         m_fieldIndex = short.MaxValue;
        private FieldType     m_fieldType = (FieldType)(-1);

        private DataValue       m_emptyValue;
        private DColInfo        m_colInfo;
        /// <summary>
        /// -1 is a sentinel outside the handled operators. It stays until Initialize sets the
        /// operator and is restored when Initialize fails.
        /// </summary>
        private FieldOperator   m_op = (FieldOperator)(-1);
        private DataValue       m_value;

        private TimeInterval    m_intervalVal;
        private List<string>    m_setVal = new List<string>();
        private LineLinkOperator m_lineLinkOp = (LineLinkOperator)(-1);
        private FilterLine      m_line;
    }
}
