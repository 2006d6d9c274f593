/*
 * DRowData holds a row's id, a list of fixed-column slots (null when unset) and a dictionary of
 * dynamic values keyed by column number. Write and Read use a binary layout: an Int64 id, an Int32
 * fixed count, then each slot as an Int32 length followed by its bytes; then an Int32 dynamic
 * count and, for each entry, an Int16 key, an Int32 length and the bytes. Read rebuilds both
 * collections from the stream, whatever slot count the constructor used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DLibCommon.Row
{
    [Serializable]
    public class DRowData
    {
        public DRowData(int numFixedCols)
        {
            m_values = new List<byte[]>(numFixedCols);
            for (int i = 0; i < numFixedCols; i++)
            {
                // Slots start as null; Write stores a null slot with length 0.
                m_values.Add(null);
            }
        }

        public List<byte[]> Values
        {
            get { return m_values; }
        }

        public Dictionary<short, byte[]> DynValues
        {
            get { return m_dynValues; }
        }

        public long Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(m_id);
            writer.Write(m_values.Count);
            for (int i = 0; i < Values.Count; i++)
            {
                byte[] item = Values[i];

                if (item == null)
                {
                    writer.Write(0);
                }
                else
                {
                    writer.Write(item.Length);
                    writer.Write(item);
                }
            }

            writer.Write(m_dynValues.Count);
            foreach (var item in DynValues)
            {
                writer.Write(item.Key);
                writer.Write(item.Value.Length);
                writer.Write(item.Value);
            }
        }

        public void Read(BinaryReader reader)
        {
            m_id = reader.ReadInt64();
            m_values.Clear();

            m_dynValues.Clear();
            Int32 count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int len = reader.ReadInt32();
                // A length of 0 reads back as null, so an empty array written out returns as null.
                if ( len>0 ) 
                {
                    byte[] value = reader.ReadBytes(len);
                    m_values.Add(value);
                }
                else
                {
                    m_values.Add(null);
                }
            }

            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // The key is read as Int16 because Write wrote the dictionary's short keys, which
                // take 2 bytes.
                Int16 key = reader.ReadInt16();
                byte[] val = reader.ReadBytes(reader.ReadInt32());
                m_dynValues[key]=val;
            }
        }
        List<byte[]> m_values;
        Dictionary<Int16, byte[]> m_dynValues = new Dictionary<short,byte[]>(); //dynamic values come with their keys(eg. id's).
        long m_id;
    }
}
