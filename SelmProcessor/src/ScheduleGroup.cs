/*
 * Holds the scan state of one computer group: reset and real-time flags, scan interval, next scan
 * time, two order tables and the group's settings.
 */
using System;
using System.Data.SqlTypes;
using System.Timers;
using System.Collections;
using digester;
using SelmInterface;

namespace SelmProcessor
{
	public class ScheduleGroup
	{
        public bool         groupReset;
        public int          scanInterval;
        public bool         realTimeScanning;

        public DateTime     nextScan;
        public Hashtable    scanOrders;
        public Hashtable    scanW3COrders;

        public selmcrmi.ComputersSettings.ComputerGroupInfo     computerGroup;

		public ScheduleGroup()
		{
            groupReset          = false;
            
            // Stays -1 until a caller assigns an interval; nextScan and computerGroup keep their
            // defaults.
            scanInterval        = -1;

            scanOrders          = new Hashtable();
            scanW3COrders       = new Hashtable();

			realTimeScanning	= false;
		}
	}
}
