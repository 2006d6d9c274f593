/**
 * @file	W3CELFCollectorEngine.Native.cs.
 *
 * @brief	The engine's other half: the W3C extended log file reader. A file is read line by
 * 			line from a byte offset; "#Fields:" directives name the columns of the data lines that
 * 			follow (values separated by blanks, "-" for none), other directives are skipped, and
 * 			each data line becomes one row of the events table (CreateNRows).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using DLibCommon.Row;

/// @brief	Where the reader stands in the current file.
public struct W3CCollectorEngineNativeData
{
    /// @brief	Byte offset of the first line not read yet (always after a complete line).
    public long DataOffset;
    /// @brief	Rows the last FetchEntries made.
    public int LastCount;
}

public partial class W3CELFCollectorEngine
{
    /// @brief	MonitorHelper.ERROR_OPEN of the scanners: the file cannot be opened.
    public const int ERROR_OPEN = 4;

    private string m_machineName;
    private string m_fileName;
    private FileStream m_file;
    private List<string> m_fields = new List<string>();

    public unsafe W3CELFCollectorEngine()
    {
        m_nativeData = (W3CCollectorEngineNativeData*)Marshal.AllocHGlobal(sizeof(W3CCollectorEngineNativeData));
        *m_nativeData = new W3CCollectorEngineNativeData();
    }

    ~W3CELFCollectorEngine()
    {
        Dispose(false);
    }

    /// @brief	Closes the file and frees the reader's state; the engine reads nothing afterwards.
    private unsafe void Cleanup()
    {
        CloseFile();
        m_rows = null;
        if (m_nativeData != null)
        {
            Marshal.FreeHGlobal((IntPtr)m_nativeData);
            m_nativeData = null;
        }
    }

    private void CloseFile()
    {
        if (m_file != null)
        {
            m_file.Close();
            m_file = null;
        }
    }

    internal void InitCollector(string machineName)
    {
        m_machineName = machineName;
        ConnectToDb();
    }

    /// @brief	Opens the file at its start, with no columns known; ERROR_OPEN when it cannot be
    /// 		opened.
    internal unsafe int BeginFile(string fileName)
    {
        CloseFile();
        try
        {
            m_file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }
        catch (Exception ex)
        {
            LANDETROLog.LogError("Cannot open {0} of {1}: {2}", fileName, m_machineName, ex.Message);
            return ERROR_OPEN;
        }
        m_fileName = fileName;
        m_nativeData->DataOffset = 0;
        m_nativeData->LastCount = 0;
        m_fields.Clear();
        return 0;
    }

    /// @brief	Goes on from where an earlier scan stopped: the offset it reached and the columns
    /// 		its last "#Fields:" line named (comma-separated).
    internal unsafe void MoveToPosition(int linesProcessed, int dataOffset, string fields)
    {
        m_nativeData->DataOffset = dataOffset;
        m_fields.Clear();
        foreach (string field in fields.Split(','))
        {
            if (field.Trim().Length > 0)
                m_fields.Add(field.Trim());
        }
    }

    /// @brief	Reads on until count rows are made or the file ends (a last line being written,
    /// 		with no line end yet, is left for the next scan). An empty list when the rows cannot
    /// 		be made; the position then stays.
    internal unsafe List<DRow> FetchEntries(int firstIndex, int count)
    {
        List<List<string>> lines = new List<List<string>>();
        List<List<string>> lineFields = new List<List<string>>();
        long offset = m_nativeData->DataOffset;
        m_nativeData->LastCount = 0;
        m_file.Seek(offset, SeekOrigin.Begin);
        string line;
        while (lines.Count < count && (line = ReadLine(ref offset)) != null)
        {
            if (line.StartsWith("#"))
            {
                if (line.StartsWith("#Fields:", StringComparison.OrdinalIgnoreCase))
                    m_fields = Split(line.Substring("#Fields:".Length).ToLowerInvariant());
                continue;
            }
            List<string> values = Split(line);
            if (values.Count == 0)
                continue;
            lines.Add(values);
            lineFields.Add(m_fields);
        }

        if (lines.Count == 0)
        {
            m_nativeData->DataOffset = offset;
            return new List<DRow>();
        }
        List<DRow> rows = CreateNRows(lines.Count);
        if (rows == null)
            return new List<DRow>();
        for (int i = 0; i < lines.Count; i++)
            FillRow(rows[i], lineFields[i], lines[i]);
        m_nativeData->DataOffset = offset;
        m_nativeData->LastCount = rows.Count;
        return rows;
    }

    internal unsafe int GetLastCount()
    {
        return m_nativeData->LastCount;
    }

    internal unsafe long GetCurrentDataOffset()
    {
        return m_nativeData->DataOffset;
    }

    internal string GetLastHeaderFields()
    {
        return string.Join(",", m_fields.ToArray());
    }

    /// @brief	Closes the file; with purge, a file read to its end is deleted.
    internal unsafe void EndFile(bool purge)
    {
        bool readAll = m_file != null && m_nativeData->DataOffset >= m_file.Length;
        CloseFile();
        if (purge && readAll)
        {
            try
            {
                File.Delete(m_fileName);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Cannot delete {0} of {1}: {2}", m_fileName, m_machineName, ex.Message);
            }
        }
    }

    internal void ShutDownCollector()
    {
        CloseFile();
        m_dTable = null;
    }

    /// @brief	The next complete line (without its line end) and the offset after it; null at the
    /// 		end of the file or of its complete lines.
    private string ReadLine(ref long offset)
    {
        List<byte> bytes = new List<byte>();
        int b;
        while ((b = m_file.ReadByte()) != -1)
        {
            if (b == '\n')
            {
                offset += bytes.Count + 1;
                return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
            }
            bytes.Add((byte)b);
        }
        return null;
    }

    private static List<string> Split(string text)
    {
        return new List<string>(text.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
    }

    /// @brief	One value per column the fields name, typed as the events table's column ("date"
    /// 		and "time" both take the line's date and time); "-" leaves a column empty.
    private static void FillRow(DRow row, List<string> fields, List<string> values)
    {
        string date = null, time = null;
        for (int i = 0; i < fields.Count && i < values.Count; i++)
        {
            string field = fields[i];
            string value = values[i];
            if (value == "-")
                continue;
            if (field == "date")
            {
                date = value;
                continue;
            }
            if (field == "time")
            {
                time = value;
                continue;
            }
            TypeCode type = row.TableInfo.HasCol(field) ? row.TableInfo.GetColumnType(row.TableInfo.GetColNoByName(field)) : TypeCode.String;
            int intValue;
            long longValue;
            DateTime dateValue;
            if (type == TypeCode.Int32 && int.TryParse(value, out intValue))
                row.SetValue(field, intValue);
            else if (type == TypeCode.Int64 && long.TryParse(value, out longValue))
                row.SetValue(field, longValue);
            else if (type == TypeCode.DateTime && DateTime.TryParse(value, out dateValue))
                row.SetValue(field, dateValue);
            else if (type == TypeCode.String)
                row.SetValue(field, value);
        }
        DateTime when;
        if (date != null && DateTime.TryParse(date + " " + (time ?? "00:00:00"), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out when))
        {
            row.SetValue("date", when);
            row.SetValue("time", when);
        }
    }
}
