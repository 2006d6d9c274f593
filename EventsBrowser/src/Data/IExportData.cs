/*
 * Declares export formats and a contract for running a filtered, sorted query, reading its rows
 * page by page, reporting count and progress, and stopping it.
 */
using System.Collections.Generic;
using DLibCommon.Row;
using DLibCommon;
using selmcrmi.FilteringConfig;

namespace EventsBrowser.Data
{
    public enum ExportFormats { CSV, HTML, HTMLReport };
    public interface IExportData
    {
        void AddRunQueryDB(List<FilterLine> filterLines, string sortColumn, ComparerDirection direction);
        List<DRow> GetRowsForExport(long first, int pagesize);
        long GetCountExport();
        int GetProgressExport();
        void StopQueryExport();
    }
}
