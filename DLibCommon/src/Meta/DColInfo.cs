/*
 * Holds the metadata for one column: its number, name, type and subtype, and its indexed, flat,
 * dynamic and virtual flags, plus a change flag. Both constructors that take arguments set the
 * change flag, and so do some setters. It stays set until ClearChangeFlag. DTableInfo.IsChanged
 * ORs every column's flag into its own, and DTableInfo.ClearChangeFlag clears them all together.
 */
using System;
using DLibCommon.Row;

namespace DLibCommon.Meta
{
    /// <summary>
    /// Column metadata. Setting IsIndexed, IsFlat, Name or Dynamic marks the column as changed; the
    /// other setters do not.
    /// </summary>
    [Serializable]
    public class DColInfo
    {
        public DColInfo(int colNo, string name, bool isFlat, TypeCode type, SubTypeCode subType, bool isIndexed)
        {
            m_number    = colNo;
            m_name      = name;
            m_isFlat    = isFlat;
            m_type      = type;
            m_subType   = subType;
            m_isIndexed = isIndexed;
            m_dynamic   = false;
            // A new column starts out changed, so it is picked up by the next change check.
            m_isChanged = true;
            m_isVirtual = false;
        }
        /// <summary>
        /// Builds a dynamic column with no number yet (-1); a column that is not flat is indexed.
        /// </summary>
        public DColInfo(string name, TypeCode type, bool isFlat)
        {
            m_name      = name;
            m_type      = type;
            m_isFlat    = isFlat;
            m_isIndexed = !isFlat;
            m_subType   = SubTypeCode.None;
            m_isChanged = true;
            m_dynamic   = true;
            m_number    = -1;
            m_isVirtual = false;
        }
        /// <summary>
        /// A dynamic column that is not flat, so indexed.
        /// </summary>
        public DColInfo(string name, TypeCode type) : this(name, type, false)
        {
        }
        /// <summary>
        /// Leaves only the field initializers in place: number -1, type String, a null name and an
        /// unset change flag. DTableInfo builds columns this way and then fills them through the
        /// setters, which sets the flag.
        /// </summary>
        public DColInfo()
        {
        }
        /// <summary>
        /// Returns null for a column made by the parameterless constructor until Name is assigned.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        public bool IsIndexed
        {
            get 
            { 
                return m_isIndexed; 
            }
            set 
            { 
                // The flag is set even when the new value equals the old one, so any assignment
                // counts as a change.
                MarkAsChanged();
                m_isIndexed = value; 
            }
        }

        public bool IsFlat
        {
            get
            {
                return m_isFlat;
            }
            set
            {
                MarkAsChanged();
                m_isFlat = value;
            }
        }

        public bool IsVirtual
        {
            get
            {
                return m_isVirtual;
            }
            set
            {
                m_isVirtual = value;
            }
        }

        public string Name
        {
            get 
            { 
                return m_name; 
            }
            set 
            { 
                MarkAsChanged();
                m_name = value; 
            }
        }
        public TypeCode Type
        {
            get { return m_type; }
            // Type and SubType do not mark the column as changed, so a type change alone does not
            // show in IsChanged.
            set { m_type = value;}
        }

        public SubTypeCode SubType
        {
            get { return m_subType; }
            set { m_subType = value; }
        }

        public bool Dynamic
        {
            get
            {
                return m_dynamic;
            }
            set
            {
                MarkAsChanged();
                m_dynamic = value;
            }
        }

        public int Number
        {
            get
            {
                return m_number;
            }
            // Not tracked as a change; DTableInfo.AdjustAfterLoad treats a negative number as a
            // virtual column.
            set
            {
                m_number = value;
            }
        }

        public bool IsChanged()
        {
            return m_isChanged;
        }

        public void MarkAsChanged()
        {
            m_isChanged = true;
        }

        public void ClearChangeFlag()
        {
            m_isChanged = false;
        }

        private SubTypeCode m_subType;
        private bool m_isIndexed;
        private bool m_isFlat;
        private string m_name;
        /// <summary>
        /// -1 means no number has been given yet.
        /// </summary>
        private int    m_number = -1;
        private bool   m_isChanged;
        private TypeCode m_type = System.TypeCode.String;
        private bool m_dynamic;
        private bool m_isVirtual;
    }
}
