namespace Filtering
{
    public enum FieldOperator
    {
        EQUAL,
        LESS_THAN,
        GREATER_THAN,
        CONTAINS,
        LIKE,
        EQ_TO_SET,
        INTERVAL
    }

    public enum FieldType
    {
        STRING,
        INT,
        DOUBLE,
        DATE,
        TIME,
        TIMESTAMP
    }

    /// <summary>
    /// Joins a line to the next one. AND is 0: a line whose operator is set to 0 is ANDed with
    /// what follows.
    /// </summary>
    public enum LineLinkOperator
    {
        AND,
        OR,
        AND_NOT,
        OR_NOT
    }

    /// <summary>
    /// The periods an INTERVAL line tests a date against, counted back from the current UTC time.
    /// </summary>
    public enum TimeInterval
    {
        TODAY,
        YESTERDAY,
        LAST_WEEK,
        LAST_MONTH,
        THIS_MONTH,
        THIS_YEAR,
        LAST_SIX_MONTHS
    }
}
