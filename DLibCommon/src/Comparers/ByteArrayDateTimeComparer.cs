/*
 * Orders byte arrays by the dates ByteConverter.ToDateTime decodes from them and returns -1, 0 or
 * 1. Empty arrays count as the default date.
 */
using System;

namespace DLibCommon.Comparers
{
    public class ByteArrayDateTimeComparer : ByteArrayComparer
    {
        public override int Compare(byte[] b1, byte[] b2)
        {
            DateTime date1 = ByteConverter.ToDateTime(b1);
            DateTime date2 = ByteConverter.ToDateTime(b2);

            return Math.Sign(date1.Ticks - date2.Ticks);
        }
    }
}
