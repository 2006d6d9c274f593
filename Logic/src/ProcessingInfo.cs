/*
 * Carries one batch of collected event rows together with the name of the machine that requested
 * it; Events starts as an empty list and can be replaced whole.
 */
using System.Collections.Generic;

using DLibCommon.Row;
using DTable = DLibCommon.Interfaces.IDTable;

namespace Logic
{
    class ProcessingInfo
    {
        /// <summary>
        /// What is the requesting machine ?
        /// </summary>
        public string MonitoredMachine { get; set; }

        private List<DRow> m_events = new List<DRow>();

        /// <summary>
        /// Collected events
        /// </summary>
        public List<DRow> Events
        {
            get { return m_events; }
            set { m_events = value; }
        }
    }
}
