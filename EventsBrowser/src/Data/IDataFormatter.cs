/*
 * Declares how a DRow becomes display text for a column given by id or by ColumnInfo, plus an
 * image index and a text colour.
 */
using System;
using DLibCommon.Row;
using System.Drawing;
using selmcrmi.FilteringConfig;
namespace EventsBrowser.Data
{
    public interface IDataFormatter
    {
        string FormatData(DRow row, String columnId);
        string FormatData(DRow row, ColumnInfo column);
        int GetImage(DRow row);
        Color GetTextColor(int idx);
    }
}
