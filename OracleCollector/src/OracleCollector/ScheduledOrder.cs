/*
 * Holds one server's order together with its scheduling state, and merges a freshly built copy
 * from reloaded settings into an existing instance.
 */
using NSESMSettings.NSAdvancedSettings.NSImportExport;
using selmcrmi;
using System;
using System.Xml.Serialization;
namespace OracleCollector
{
    public class ScheduledOrder
    {
        public DateTime lastExecutionTime = new DateTime(1980, 1, 1);
        public DateTime lastMaintenanceTime = new DateTime(1980, 1, 1);
        /// <summary>
        /// The constructor overwrites this default with the interval it is given.
        /// </summary>
        public int scanIntervalInMinutes = UInt16.MaxValue;
        public int maintenanceIntervalInDays = -1;
        public int maintenanceCheckInMinutes = 12 * 60;
        public OracleOrder order;
        public NormalOpTimeEncoder notEncoder;
        public bool markedForDeletion;

        public ScheduledOrder(OracleOrder _order, int _scanIntervalInMinutes, NormalOpTimeEncoder _notEncoder)
        {
            order = _order;
            scanIntervalInMinutes = _scanIntervalInMinutes;
            notEncoder = _notEncoder;
        }

        /// <summary>
        /// With _keepNewerDates set, each date only moves forward: an existing last run of 10:00
        /// stays when the incoming one is 09:00. Every other field, markedForDeletion included, is
        /// always overwritten.
        /// </summary>
        public void CopyFrom(ScheduledOrder _otherOrder, bool _keepNewerDates)
        {
            if (!_keepNewerDates || (_keepNewerDates && _otherOrder.lastExecutionTime > lastExecutionTime))
                lastExecutionTime = _otherOrder.lastExecutionTime;
            if (!_keepNewerDates || (_keepNewerDates && _otherOrder.lastMaintenanceTime > lastMaintenanceTime))
                lastMaintenanceTime = _otherOrder.lastMaintenanceTime;
            scanIntervalInMinutes = _otherOrder.scanIntervalInMinutes;
            maintenanceIntervalInDays = _otherOrder.maintenanceIntervalInDays;
            maintenanceCheckInMinutes = _otherOrder.maintenanceCheckInMinutes;
            order = _otherOrder.order;
            notEncoder = _otherOrder.notEncoder;
            markedForDeletion = _otherOrder.markedForDeletion;
        }
    }
}
