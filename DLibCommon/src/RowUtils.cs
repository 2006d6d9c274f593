/*
 * Converts between row lists and byte arrays, and between DRow lists and their DRowData payloads.
 * Packed data is an int row count followed by each row's own serialized form. Each Unpack method
 * reads that count and then that many rows in the same order: PackDataRows pairs with
 * UnpackDataRows, and PackRows pairs with UnpackRows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DLibCommon.Interfaces;
using DLibCommon.Meta;
using DLibCommon.Row;

namespace DLibCommon {
  public static class RowUtils {
    public static List<DRow> CreateNRows(int count, IDTable table, DTableInfo tableInfo, int numFixedCols) {
      // A negative count is clamped to 0, so the caller gets an empty list instead of an exception
      // from the capacity argument.
      count = Math.Max(count, 0);
      List<DRow> rows = new List<DRow>(count);
      for(int noNdx = 0; noNdx < count; noNdx++) {
        rows.Add(new DRow(table, tableInfo, numFixedCols));
      }
      return rows;
    }    

    public static byte[] PackDataRows(List<DataRow> rows) {
      MemoryStream memStream = new MemoryStream();
      BinaryWriter writer = new BinaryWriter(memStream);
      writer.Write(rows.Count);

      foreach(DataRow row in rows)
        row.Write(writer);
      
      memStream.Close();

      // GetBuffer still works after Close and returns the stream's whole internal array, which can
      // be longer than the bytes written; the unpack methods stop after the counted rows, so bytes
      // past them are never read.
      return memStream.GetBuffer();
    }

    public static byte[] PackRows(List<DRow> rows) {
      MemoryStream memStream = new MemoryStream();
      BinaryWriter writer = new BinaryWriter(memStream);
      writer.Write(rows.Count);

      foreach(DRow row in rows)
        row.Data.Write(writer);

      memStream.Close();

      return memStream.GetBuffer();
    }

    public static List<DRow> RowsDataToRows(List<DRowData> rowsData,IDTable table) {
      // Rows are created with the table's own info and fixed-column count, then each one gets the
      // data at the same index.
      List<DRow> rows = CreateNRows(rowsData.Count , table , table.Info , table.NumFixedCols);
      for(int i = 0 ; i < rowsData.Count ; i++) {
        rows[i].Data = rowsData[i];
      }
      return rows;
    }

    /// <summary>
    /// Keeps the input order, so RowsDataToRows with the same table rebuilds the rows in that
    /// order.
    /// </summary>
    public static List<DRowData> RowsToRowsData(List<DRow> rows) {
      List<DRowData> rowsData=new List<DRowData>(rows.Count);
      foreach(DRow row in rows){
        rowsData.Add(row.Data);
      }
      return rowsData;
    }

    public static List<DataRow> UnpackDataRows(byte[] data) {
      MemoryStream memStream = new MemoryStream(data);
      BinaryReader reader = new BinaryReader(memStream);

      List<DataRow> rows = new List<DataRow>();

      int numRows = reader.ReadInt32();

      for(int rowNdx = 0 ; rowNdx < numRows ; ++rowNdx) {
        DataRow row = new DataRow();
        row.Read(reader);
        rows.Add(row);
      }

      return rows;
    }

    public static List<DRow> UnpackRows(byte[] data, IDTable table) {
      MemoryStream memStream = new MemoryStream(data);
      BinaryReader reader = new BinaryReader(memStream);

      List<DRow> rows = new List<DRow>();

      int numRows = reader.ReadInt32();

      for(int rowNdx = 0 ; rowNdx < numRows ; ++rowNdx) {
        // The table builds the row, and the row's data reads its own layout, matching
        // row.Data.Write in PackRows.
        DRow row = table.NewRow();
        row.Data.Read(reader);
        rows.Add(row);
      }

      return rows;
    }

  }
}
