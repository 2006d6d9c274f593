/*
 * Orders byte arrays as UTF-8 strings, case-insensitively under the invariant culture; empty
 * arrays act as empty strings.
 */
using System;

namespace DLibCommon.Comparers
{
    public class ByteArrayStringComparer : ByteArrayComparer
    {
        public override int Compare(byte[] b1, byte[] b2)
        {
            return String.Compare(ByteConverter.ToString(b1), ByteConverter.ToString(b2), StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
