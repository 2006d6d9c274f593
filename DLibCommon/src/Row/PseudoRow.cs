using System;
using System.Collections.Generic;

namespace DLibCommon.Row
{
    /// <summary>
    /// Very similar to DRow, but holds only int references to real data stored in pools.
    /// </summary>
    [Serializable]
    public class PseudoRow
    {
        public PseudoRow(int numFixedCols)
        {
            m_fixedColsValKeys = new UInt32[numFixedCols];
        }
        public UInt32[] FixedColValKeys
        {
            get { return m_fixedColsValKeys; }
        }

        public Dictionary<short, uint> DynColValKeys
        {
            get { return m_dynColValKeys; }
        }

        public long Id
        {
            get { return this.m_id; }
            set { m_id = value; }
        }

        public long DynColValPos
        {
            get { return m_dynColValPos; }
            set { m_dynColValPos = value; }
        }

        /// <summary>
        /// Get the address ot the value (key) in the value pool multiplied by the column id.
        /// Multiplication is used because each key would be unique, then.
        /// </summary>
        /// <param name="colNo"></param>
        /// <returns></returns>
        public UInt32 GetMultipliedKeyForColumn(UInt32 colNo)
        {
            // The unsigned compare also sends any column number past the fixed count to the
            // dynamic lookup.
            if (colNo < (UInt32)FixedColValKeys.Length)
            {
                // Column number times 131072 plus the pool key; e.g. column 2 key 5 gives 262149.
                // Keys must stay below 131072 for the results to stay distinct.
                return colNo * 131072u + FixedColValKeys[colNo];
            }
            UInt32 valKey;
            if (m_dynColValKeys.TryGetValue((Int16)colNo, out valKey))
            {
                return colNo * 131072u + valKey;
            }
            else
            {
                // UInt32.MaxValue marks a column with no value.
                return UInt32.MaxValue;
            }
        }

        UInt32[] m_fixedColsValKeys;

        Dictionary<Int16, UInt32> m_dynColValKeys = new Dictionary<short, uint>();
        /// <summary>
        /// -1 means no id or no dynamic position has been assigned.
        /// </summary>
        long m_id = -1;

        long m_dynColValPos = -1;
    }
}
