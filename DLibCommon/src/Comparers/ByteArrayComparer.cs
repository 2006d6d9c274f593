/*
 * Orders byte arrays lexicographically by unsigned byte value, and a shorter array sorts before
 * any longer one that starts with it.
 */
using System;

namespace DLibCommon.Comparers
{
    public class ByteArrayComparer : System.Collections.Generic.IComparer<byte[]>
    {
        public virtual int Compare(byte[] b1, byte[] b2)
        {
            int res = 0;
            int len = Math.Min(b1.Length, b2.Length);

            for (int i = 0; i < len; i++)
            {
                res = b1[i] - b2[i];
                if (res != 0)
                    return res;
            }

            // {1,2} against {1,2,3}: the first check sets -1 and the second does not fire. Equal
            // lengths add 1 back, giving 0.
            if (res == 0)
            {
                if (b1.Length == len)
                    res = -1;

                if (b2.Length == len)
                    res++;
            }

            return res;
        }
    }
}
