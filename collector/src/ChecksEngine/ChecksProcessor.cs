using System;
using System.Collections.Generic;
using DLibCommon.Row;
using DLibConnector;
using Logic;

namespace ChecksEngine
{
    public static class ChecksProcessor
    {
        /// <summary>
        /// Stores an event of the product itself about a machine (log "EventsManager"): its id,
        /// category, type (as Windows event types: 1 error, 2 warning, 4 information) and the
        /// strings of its message, one per line.
        /// </summary>
        public static void SaveInternalEvent(int eventId, int category, int type, string machineName, List<string> strings)
        {
            try
            {
                List<DRow> rows = DLibAPI.MainDBaseCreateNRows("events", 1);
                rows[0].SetValue("monitored machine", machineName);
                rows[0].SetValue("log format", "windows");
                rows[0].SetValue("log name", "EventsManager");
                rows[0].SetValue("event id", eventId);
                rows[0].SetValue("category", category.ToString());
                rows[0].SetValue("type", type);
                rows[0].SetValue("date", DateTime.Now);
                rows[0].SetValue("time", DateTime.Now);
                rows[0].SetValue("message", string.Join(Environment.NewLine, strings.ToArray()));
                LogicProcessor.ProcessEventsSync(rows);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
        }
    }
}
