/**
 * @file	W3celffCollectorWr.cs.
 *
 * @brief	The collector the text log plug-in's W3C scanner holds: one engine, whose reader it
 * 			hands each call.
 */
using System.Collections.Generic;
using DLibCommon.Row;

namespace W3celffCollectorWr
{
    /// <summary>
    /// Every method passes its arguments to the one engine and returns the engine's result
    /// unchanged, so the wrapper keeps no state of its own.
    /// </summary>
    public class W3celffCollectorWr
    {
        /// <summary>
        /// Created with the wrapper and never replaced, so every call from InitCollector to
        /// ShutDownCollector acts on the same engine.
        /// </summary>
        private W3CELFCollectorEngine m_engine = new W3CELFCollectorEngine();

        public void InitCollector(string machineName)
        {
            m_engine.InitCollector(machineName);
        }

        public int BeginFile(string fileName)
        {
            return m_engine.BeginFile(fileName);
        }

        public void MoveToPosition(int linesProcessed, int dataOffset, string headerFields)
        {
            m_engine.MoveToPosition(linesProcessed, dataOffset, headerFields);
        }

        public List<DRow> FetchEntries(int firstIndex, int count)
        {
            // Returns the engine's own list; no copy is made here.
            return m_engine.FetchEntries(firstIndex, count);
        }

        public int GetLastCount()
        {
            return m_engine.GetLastCount();
        }

        public long GetCurrentDataOffset()
        {
            return m_engine.GetCurrentDataOffset();
        }

        public string GetLastHeaderFields()
        {
            return m_engine.GetLastHeaderFields();
        }

        public void EndFile(bool purge)
        {
            // purge is passed on as given; what it does is decided by the engine.
            m_engine.EndFile(purge);
        }

        public void ShutDownCollector()
        {
            m_engine.ShutDownCollector();
        }
    }
}
