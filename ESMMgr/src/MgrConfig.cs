/*
 * Holds one integer interval setting in a private field exposed through a read-write property.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ESMMgr
{
    public class MgrConfig
    {
        private int _interval;

        public int Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }
    }
}
