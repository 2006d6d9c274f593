/**
 * @file	W3CELFCollectorEngine.cs.
 *
 * @brief	W3CELF collector engine interface class
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLibCommon.Row;
using DLibConnector;
using DBase = DLibCommon.Interfaces.IDBase;
using DTable = DLibCommon.Interfaces.IDTable;

public partial class W3CELFCollectorEngine : IDisposable
{
    /// <summary>
    /// Supplies the engine with new rows for the "events" table and tears the engine down.
    /// CreateNRows requests rows and, if that throws, clears the cached table, calls ConnectToDb
    /// and tries once more, returning null if the retry also throws. Destroy, Release and both
    /// Dispose paths all end in Cleanup. m_dTable is static, so all engine instances share one
    /// cached table.
    /// </summary>
    private static DTable m_dTable = null;

    private void Destroy()
    {
        Cleanup();
    }

    private void Release()
    {
        Cleanup();
    }

    private unsafe W3CCollectorEngineNativeData* m_nativeData;
    private List<DRow> m_rows;
    
    private List<DRow> CreateNRows(int count)
    {
        try
        {
            return DLibAPI.MainDBaseCreateNRows("events", count);
        }
        catch (Exception ex1)
        {
            LANDETROLog.LogError("Cannot create rows from table, attempting to reconnect to db.");
            LANDETROLog.LogException(ex1);

            try
            {
                // Clearing the cache makes ConnectToDb fetch the table again.
                m_dTable = null;
                ConnectToDb();
                return DLibAPI.MainDBaseCreateNRows("events", count);
            }
            catch (Exception ex2)
            {
                LANDETROLog.LogError("Cannot create rows from table, reconnect failed.");
                LANDETROLog.LogException(ex2);
                // Callers get null rather than an exception when both attempts fail.
                return null;
            }
        }
    }

    private void ConnectToDb()
    {
        // Does nothing while a table is cached; on failure it only logs, leaving m_dTable null.
        if (null == m_dTable)
        {
            DBase dBase = DLibAPI.GetMainDBase();
            if (null == dBase)
            {
                LANDETROLog.LogError("Cannot connect to database");
                return;
            }

            m_dTable = dBase.GetTable("events");
            if (null == m_dTable)
            {
                LANDETROLog.LogError("Cannot get table");
                return;
            }
        }
    }

    /// @brief	Releases the engine's resources
    /// @param	t	true when called from Dispose(), false when finalizing.
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            Cleanup();
        }
        else
        {
            Cleanup();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // Keeps the finalizer from running Cleanup again after explicit disposal.
        GC.SuppressFinalize(this);
    }
}
