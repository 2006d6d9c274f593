namespace selmcrmi.FilteringConfig
{
    /// <summary>
    /// One value per test; the other parts' spellings of the same test stand for that value.
    /// Start is LIKE: its callers append the "*" themselves. RLIKE, INLOCALRANGE and
    /// SPE_IN_IP_RANGE only name the operators of imported legacy rules; the event database
    /// evaluates none of them.
    /// </summary>
    public enum FieldOperator
    {
        EQUAL,
        LESS_THAN,
        GREATER_THAN,
        CONTAINS,
        LIKE,
        EQ_TO_SET,
        INTERVAL,
        RLIKE,
        INLOCALRANGE,
        SPE_IN_IP_RANGE,

        Equal = EQUAL,
        EQ = EQUAL,
        EqualTo = EQUAL,
        FE = EQUAL,
        LT = LESS_THAN,
        Smaller = LESS_THAN,
        GT = GREATER_THAN,
        // The reports' date range joins it with Equal: (Equal OR GreaterOrEqual).
        GreaterOrEqual = GREATER_THAN,
        Contain = CONTAINS,
        CT = CONTAINS,
        Like = LIKE,
        Start = LIKE,
        In = EQ_TO_SET,
        IsInList = EQ_TO_SET,
        Within = EQ_TO_SET
    }

    /// <summary>
    /// One value per kind of field value. DateTime is a full date and time (TIMESTAMP), the type
    /// a line of a date-and-time column gets; TimeStamp and Undefined only choose the operators
    /// the events browser offers for a column (the timestamp columns, columns of other types).
    /// </summary>
    public enum FieldType
    {
        STRING,
        INT,
        DOUBLE,
        DATE,
        TIME,
        TIMESTAMP,
        TimeStamp,
        Undefined,

        String = STRING,
        fString = STRING,
        Int = INT,
        Integer = INT,
        Number = INT,
        Real = DOUBLE,
        Date = DATE,
        Time = TIME,
        DateTime = TIMESTAMP,
        Custom = TIMESTAMP,
        Timestamp = TimeStamp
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
        OR_NOT,

        And = AND,
        Or = OR
    }
}
