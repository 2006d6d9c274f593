/*
 * Sorts encoded byte arrays of one TypeCode by decoded value, using two ByteConverter.LessThan
 * calls. It returns the direction's integer value when data1 is smaller and its negation when
 * data1 is larger, so that sign sets the order.
 */
using System;
using System.Collections.Generic;

namespace DLibCommon
{
    public class ByteTypeComparer:System.Collections.Generic.IComparer<byte[]>
    {
        private int m_direction;
		private TypeCode m_typeCode;
		
		public ByteTypeComparer(TypeCode typeCode,ComparerDirection direction)
		{
			m_typeCode=typeCode;
            m_direction = (int)direction;
		}

		public int Compare(byte[] data1, byte[] data2)
		{
			if(ByteConverter.LessThan(data1,data2,m_typeCode))
                return m_direction;
			
            if(ByteConverter.LessThan(data2,data1,m_typeCode))
                return -m_direction;
			
			return 0;
		}  
    }
}
