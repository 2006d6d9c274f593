/*
 * Keeps process-wide database state in static members that any caller can reach.
 * InitDatabaseGlobals loads the field type map, checks that the main database is reachable, and
 * sets IsDatabaseInitialized from that check. It also fetches the graphics cache manager. The
 * table methods only do their work after a successful init, so InitDatabaseGlobals has to run
 * first.
 */
using System;
using System.Collections.Generic;
using DBase = DLibCommon.Interfaces.IDBase;
using DTable = DLibCommon.Interfaces.IDTable;
using DLibConnector;
using GarreNo;
using System.Collections;
using ChecksEngine;
using EvtMgrs;

namespace collector
{
    class DatabaseGlobals
    {
        /// <summary>
        /// Set to true only by InitDatabaseGlobals, and only when the main database is returned.
        /// ReleaseDatabaseGlobals clears it, and both table methods check it.
        /// </summary>
        public static Boolean IsDatabaseInitialized = false;

        protected static Hashtable tableList;

        /// <summary>
        /// Filled again on each init from the mapper. If the mapper throws, the catch logs the
        /// error and the flag stays false.
        /// </summary>
        public static Dictionary<string, TypeCode> typeMap;

        // instance of graphics manager
        public static GraphicsCacheMgr graphicsCacheMgr = null;

        public static void InitDatabaseGlobals()
        {
            // Cleared first, so a re-init that fails or throws leaves the flag false.
            IsDatabaseInitialized = false;

            try
            {
                typeMap = selmcrmi.DataStructure.FieldMappings.TagConflictMapper();

                DBase mainDBase = DLibAPI.GetMainDBase();
                // A null main database only logs an error. The graphics cache is still fetched
                // below.
                if (mainDBase != null)
                {
                    IsDatabaseInitialized = true;

                    LANDETROLog.LogInfo("Database initialized", new Object[0]);
                }
                else
                {
                    LANDETROLog.LogError("ERROR: cannot initialize the database", new Object[0]);
                }

                // start cache management
                graphicsCacheMgr = EvtMgrs.EvtManagers.GetGraphicsCacheMgr();
                LANDETROLog.LogInfo("VistaExtractor - PROCESS COLLECTED EVENTS - Graphics cache created.", new Object[0]);

                if (graphicsCacheMgr != null)
                    LANDETROLog.LogInfo("Graphics cache not null.", new Object[0]);
                else
                    LANDETROLog.LogInfo("Graphics cache NULL.", new Object[0]);

                // end cache management
            }

            catch (Exception e)
            {
                // The inner exception's message is logged when there is one, and an empty string
                // otherwise.
                LANDETROLog.LogError("ERROR: unexpected error initializing database, error {0}, {1}", new Object[] 
                    {
                        e.Message,
                        (e.InnerException != null) ? e.InnerException.Message : ""
                    }
                );
            }


        }//InitDatabaseGlobals()

        public static void ReleaseDatabaseGlobals()
        {
            // Nothing is closed here. Release only clears the flag and logs, and it does so only
            // when init had succeeded.
            if (IsDatabaseInitialized)
            {
                try
                {
                    IsDatabaseInitialized = false;

                    LANDETROLog.LogInfo("Database shut down", new Object[0]);
                }
                catch (Exception e)
                {
                    LANDETROLog.LogError("ERROR: unexpected error releasing database, error {0}, {1}", new Object[] 
                    {
                        e.Message,
                        (e.InnerException != null) ? e.InnerException.Message : "" 
                    }
                    );
                }
            }
        }//ReleaseDatabaseGlobals()

        public static DTable InitTableForExtractor(string _scanID, string _tableName)
        {
            // Before a successful init, this logs and returns null, so callers must handle null.
            if (!IsDatabaseInitialized)
            {
                LANDETROLog.LogError("Database not initialized", new Object[0]);

                return null;
            }

            // Whatever arguments are passed, this returns the main database's "events" table.
            return DLibAPI.MainDBaseGetTable("events");
        }//InitTableForExtractor()

        public static void ReleaseTableForExtractor(string _scanID)
        {
            // Nothing is released. The method only logs when the database was never initialized.
            if (!IsDatabaseInitialized)
            {
                LANDETROLog.LogError("Database not initialized", new Object[0]);
            }
        }//ReleaseTableForExtractor()
    }
}
