/*
 * Serializable sort key that pairs a column name with a ComparerDirection; both are plain settable
 * values with no checks.
 */
using System;

namespace DLibCommon.Query
{
    [Serializable]
    public class DSortInfo
    {
        public ComparerDirection Direction
        {
            get 
            { 
                return m_direction; 
            }
            set
            { 
                m_direction = value; 
            }
        }
        public string ColumnName
        {
            get 
            { 
                return m_colName; 
            }
            set 
            { 
                m_colName = value; 
            }
        }

        private ComparerDirection m_direction;
        private string m_colName;
    }
}
