/*
 * Provides lazily created single instances of each manager, each getter locking on the manager's
 * type so concurrent first calls build only one instance. LANDETROEventsMgr and ChecksCacheMgr
 * also have Initialize called inside that lock, so any caller waiting on the lock gets an
 * initialized instance. Machine data loading and unloading are passed to the process manager.
 * EventFields is a small holder pairing an event id with a list of field positions.
 */
using System.Collections.Generic;

namespace EvtMgrs
{
    public static class EvtManagers
    {
        private static DescriptionsMgr descMgr;
        private static ExtTagsMgr tagsMgr;
        private static AdminUsersMgr adminsMgr;
        private static ProcessMgr processMgr;
        private static GraphicsCacheMgr graphicsMgr;
        private static LANDETROEventsMgr landetroEventsMgr;
        private static ConnectionsMgr connectionsMgr;
        private static EvtEncryptionMgr evtEncryptionMgr;
        private static ObjectMgr objectMgr;
        private static ChecksCacheMgr checksMgr;

        public static DescriptionsMgr GetDescriptionsMgr()
        {
            // Creating the DescriptionsMgr reads the whole descriptions table, so the first caller
            // pays that cost while others wait on this lock.
            lock (typeof(DescriptionsMgr))
            {
                if (descMgr == null)
                    descMgr = new DescriptionsMgr();

                return descMgr;
            }
        }

        public static ExtTagsMgr GetExtTagsMgr()
        {
            lock (typeof(ExtTagsMgr))
            {
                if (tagsMgr == null)
                    tagsMgr = new ExtTagsMgr();

                return tagsMgr;
            }
        }

        public static AdminUsersMgr GetAdminUsersMgr()
        {
            lock (typeof(AdminUsersMgr))
            {
                if (adminsMgr == null)
                    adminsMgr = new AdminUsersMgr();

                return adminsMgr;
            }
        }

        public static ProcessMgr GetProcessMgr()
        {
            lock (typeof(ProcessMgr))
            {
                if (processMgr == null)
                    processMgr = new ProcessMgr();

                return processMgr;
            }
        }

        public static GraphicsCacheMgr GetGraphicsCacheMgr()
        {
            lock (typeof(GraphicsCacheMgr))
            {
                if (graphicsMgr == null)
                    graphicsMgr = new GraphicsCacheMgr();

                return graphicsMgr;
            }
        }


        public static LANDETROEventsMgr GetLANDETROEventsMgr()
        {
            lock (typeof(LANDETROEventsMgr))
            {
                if (landetroEventsMgr == null)
                {
                    landetroEventsMgr = new LANDETROEventsMgr();
                    // Initialize runs while the lock is still held, so a second caller blocks
                    // until it completes instead of getting an uninitialized manager.
                    landetroEventsMgr.Initialize();
                }
                return landetroEventsMgr;
            }
        }

        public static ChecksCacheMgr GetChecksCacheMgr()
        {
            lock (typeof(ChecksCacheMgr))
            {
                if (checksMgr == null)
                {
                    checksMgr = new ChecksCacheMgr();
                    checksMgr.Initialize();
                }
                
                return checksMgr;
            }
        }

        public static EvtEncryptionMgr GetEvtEncryptionMgr()
        {
            lock (typeof(EvtEncryptionMgr))
            {
                if (evtEncryptionMgr == null)
                    evtEncryptionMgr = new EvtEncryptionMgr();

                return evtEncryptionMgr;
            }
        }

        public static ConnectionsMgr GetConnectionsMgr()
        {
            lock (typeof(ConnectionsMgr))
            {
                if (connectionsMgr == null)
                    connectionsMgr = new ConnectionsMgr();

                return connectionsMgr;
            }
        }

        public static ObjectMgr GetObjectMgr()
        {
            lock (typeof(ObjectMgr))
            {
                if (objectMgr == null)
                    objectMgr = new ObjectMgr();

                return objectMgr;
            }
        }
        #region UTILS
        /// <summary>
        /// Calls through GetProcessMgr, so the process manager is created on first use if no one
        /// asked for it before.
        /// </summary>
        public static void LoadDataForMachine(string _machine)
        {
            GetProcessMgr().LoadDataForMachine(_machine);
        }

        public static void UnloadDataForMachine(string _machine)
        {
            GetProcessMgr().UnloadDatatForMachine(_machine);
        }
        #endregion
    }

    /// <summary>
    /// eventID starts at -1 for "not set" and fieldPositions starts as an empty list, never null.
    /// </summary>
    public class EventFields
    {

        public int eventID;
        public List<int> fieldPositions;
        public EventFields()
        {
            this.fieldPositions = new List<int>();
            this.eventID = -1;
        }
    }
}
