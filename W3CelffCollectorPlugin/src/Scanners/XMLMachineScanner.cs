/*
 * Reads an XML log file and turns each node matched by the schema's events query into a row of the
 * "events" table. Rows are handed to LogicProcessor.ProcessEventsSync in batches, and each batch
 * is followed by a progress message. Nodes are counted in fileInfo.LinesProcessed, which is the
 * resume point: nodes already counted are skipped, and ProcessedAll is set only when the file is
 * finished without an exception. Each row is filled in one of two ways: from every attribute of
 * the node (default processing), or from configured fields located by XPath. In the second case
 * SetField parses the typed value and adds any missing column to the shared table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DLibConnector;
using DLibCommon;
using DLibCommon.Meta;
using DLibCommon.Row;

using selmcrmi.TextLogsConfig;
using System.Xml;
using System.Xml.XPath;
using Logic;
using selmcrmi.Performance;

namespace W3CelffCollectorPlugin.Scanners
{
    public class XMLMachineScanner : MachineScanner
    {
        /// <summary>
        /// Table object holding information about table
        /// </summary>
        DTableInfo m_tableInfo;

        /// <summary>
        /// Initialize the scanner
        /// </summary>
        protected override void InitScanner()
        {
            // The table info is kept from InitScanner until ShutdownScanner sets it back to null.
            m_tableInfo = DLibAPI.MainDBaseGetTable("events").Info;
        }

        /// <summary>
        /// Shutdowns the scanner
        /// </summary>
        protected override void ShutdownScanner()
        {
            // The scan is flagged as finished before the cached table info is released.
            ScanFinished = true;
            m_tableInfo = null;
        }

        /// <summary>
        /// Processes the file
        /// </summary>
        /// <param name="fileInfo">File to process</param>
        protected override void ProcessFile(ref selmcrmi.TextLogsConfig.TextLogFile fileInfo)
        {
            XPathNavigator nav = null;
            XPathNodeIterator iter = null;
            Int32 totalEventsProcess = 0;
            List<DRow> rows = new List<DRow>();
            try
            {
                //Load the document
                List<Dictionary<string, string>> rawEvents = new List<Dictionary<string, string>>();
                var rawEvent = new Dictionary<string, string>();
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities that the file
                // refers to.
                doc.XmlResolver = null;
                // The whole file is loaded into memory, and a load or parse error goes straight to
                // the catch block.
                doc.Load(fileInfo.Name);
                nav = doc.CreateNavigator();

                if (nav != null)
                {
                    // The events query is evaluated from the document root, and iter.Count is the
                    // number of matching nodes.
                    iter = nav.Select(m_parseSchema.EventsQuery);
                    if (iter != null)
                    {
                        // When every node was counted on an earlier pass (for example
                        // LinesProcessed 10 and Count 10), no rows are built. The empty batch is
                        // still sent and the file is marked done.
                        if (fileInfo.LinesProcessed < iter.Count)
                        {
                            // A value of -1 means the file was never read and is treated as
                            // starting at the first node.
                            if (fileInfo.LinesProcessed == -1)
                            {
                                fileInfo.LinesProcessed = 0;
                            }

                            // CurrentPosition is 0 before the first MoveNext, so this skips
                            // exactly LinesProcessed nodes. With 3, nodes 1 to 3 are passed over
                            // and the while loop starts at node 4.
                            for (int i = iter.CurrentPosition; i < fileInfo.LinesProcessed; i++)
                            {
                                iter.MoveNext();
                            }

                            while (iter.MoveNext())
                            {
                                // The check runs before the next row is built, so a batch is
                                // flushed once it holds EVENTS_TO_PROCESS + 1 rows. After a short
                                // delay it is processed synchronously and then replaced by a new
                                // list.
                                if (rows.Count > TextLogsCollector.EVENTS_TO_PROCESS)
                                {
                                    PerformanceAdjust.DelayByFactor(25);
                                    LogicProcessor.ProcessEventsSync(rows);
                                    
                                    // The progress message carries the size of the batch just
                                    // sent, not the running total.
                                    MonitorHelper.SendMsg_ScanProgess(m_jobId, m_machineName, rows.Count, m_progress, fileInfo.Name);
                                    rows = new List<DRow>();
                                }

                                DRow dbNewRow = DLibAPI.MainDBaseGetRow("events");
                                // One dictionary is reused for every event and copied when stored,
                                // so clearing it here does not empty earlier entries.
                                rawEvent.Clear();

                                if (iter != null)
                                {
                                        //Check for total processed events
                                        if (totalEventsProcess == iter.Count)
                                        {
                                            break;
                                        }
                                        //Use default processing of the node and its attributes
                                        if (m_parseSchema.UseDefaultProcessing)
                                        {
                                            //Process xml node
                                            string xml = iter.Current.InnerXml;
                                            // InnerXml is read before the navigator moves onto the
                                            // attributes. Each attribute name then becomes a
                                            // column name holding that attribute's value.
                                            if (iter.Current.HasAttributes)
                                            {
                                                iter.Current.MoveToFirstAttribute();
                                                do
                                                {
                                                    dbNewRow.SetValue(iter.Current.Name, iter.Current.Value);
                                                    rawEvent.Add(iter.Current.Name, iter.Current.Value);
                                                } while (iter.Current.MoveToNextAttribute());
                                            }
                                            else
                                            {
                                                // An element with no attributes still yields a
                                                // column named after the element, set to an empty
                                                // string.
                                                dbNewRow.SetValue(iter.Current.Name, "");
                                            }

                                            dbNewRow.SetValue("XML", xml);
                                        }
                                        else
                                        {
                                            //Add only the selected fields
                                            foreach (Field field in m_parseSchema.Fields)
                                            {
                                                //Check for event level Xpath
                                                if (!String.IsNullOrEmpty(field.Query))
                                                {
                                                    // The field query runs relative to the event node.
                                                    // For example, "@level" on <e level="3"/> gives
                                                    // column "level" with value "3", unless field.Name
                                                    // overrides the column name.
                                                    if (iter.Current.SelectSingleNode(field.Query) != null)
                                                    {
                                                        String colName = iter.Current.SelectSingleNode(field.Query).Name;
                                                        String colValue = iter.Current.SelectSingleNode(field.Query).Value;
                                                        if (!String.IsNullOrEmpty(field.Name))
                                                        {
                                                            colName = field.Name;
                                                        }

                                                        SetField(field,colName, colValue, dbNewRow);
                                                    }
                                                }
                                                    
                                            }
                                        }

                                        //Set machine name, file name, line number and log
                                        dbNewRow.SetValue("monitored machine", m_machineName);
                                        // These columns are fixed for every XML event, and both
                                        // date and time are taken from the clock at scan time, not
                                        // from the event.
                                        dbNewRow.SetValue("log format", "text");
                                        dbNewRow.SetValue("log name", "xml");
                                        dbNewRow.SetValue("event id", -1);
                                        dbNewRow.SetValue("date", System.DateTime.Now);
                                        dbNewRow.SetValue("time", System.DateTime.Now);
                                        
                                        String fileName = fileInfo.Name;
                                        if (m_scanByIp)
                                        {
                                            // When the machine is scanned by address, that address
                                            // in the path is replaced by the machine name, so
                                            // stored file names use the name.
                                            fileName = fileName.Replace(m_machineAddress, m_machineName);
                                        }
                                        dbNewRow.SetValue("file name", fileName);
                                        rawEvent.Add("file name",fileName);
                                        
                                        // The counter advances per event node, not per text line.
                                        // Because fileInfo is passed by ref, the caller sees the
                                        // new resume point.
                                        fileInfo.LinesProcessed += 1;
                                        totalEventsProcess++;

                                        rows.Add(dbNewRow);
                                        rawEvents.Add(new Dictionary<string, string>(rawEvent));
                                }
                            }
                        }

                        // The final, possibly partial batch is sent here. ProcessedAll follows
                        // only after every batch has been handed on.
                        LogicProcessor.ProcessEventsSync(rows);

                        MonitorHelper.SendMsg_ScanProgess(m_jobId, m_machineName, rows.Count, m_progress, fileInfo.Name);
                        fileInfo.ProcessedAll = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure ends the scan of this file without setting ProcessedAll. The rows
                // built so far in the current batch are not sent, while earlier batches were
                // already handed on, so the resume position is moved back over the unsent rows.
                fileInfo.LinesProcessed -= rows.Count;
                LANDETROLog.LogException(e);
                if (iter != null)
                {
                    // CurrentPosition is the 1-based position of the node that was being processed
                    // when the failure happened.
                    LANDETROLog.LogError("Cannot process the xml event: {0}, inner message: {1}", iter.CurrentPosition.ToString(), iter.Current.InnerXml);
                }
            }
        }

        /// <summary>
        /// Sets the field and if previous was not present the column is added
        /// </summary>
        /// <param name="fieldInfo">Field info of the field to add</param>
        /// <param name="colName">Column name</param>
        /// <param name="value">Value of the column</param>
        /// <param name="row">Row to which to pass value</param>
        private void SetField(Field fieldInfo, String colName, String value, DRow row)
        {
            // A value that fails to parse is silently skipped, and any exception is logged so the
            // row keeps its other fields.
            try
            {
                // The date is parsed with the current culture's rules, and the column is created
                // only after the value has parsed.
                if (fieldInfo.Type == TypeCode.DateTime)
                {
                    DateTime setValue;
                    if (DateTime.TryParse(value, out setValue))
                    {
                        if (!row.TableInfo.HasCol(colName))
                        {
                            TypeCode colType = TypeCode.DateTime;
                            // The column is added to the shared "events" table, so later rows see
                            // it through their TableInfo and it is not added again.
                            DLibAPI.MainDBaseGetTable("events").AddDynamicColumn(colName, colType, false);
                            LANDETROLog.LogInfo("Added dynamic column {0} of type {1}", colName, colType.ToString());
                        }

                        row.SetValue(colName, setValue);
                    }

                }
                else if (fieldInfo.Type == TypeCode.Int32)
                {
                    Int32 setValue;
                    // A missing column is added before an Int32 value is written.
                    if (Int32.TryParse(value, out setValue))
                    {
                        if (!row.TableInfo.HasCol(colName))
                        {
                            TypeCode colType = TypeCode.Int32;
                            DLibAPI.MainDBaseGetTable("events").AddDynamicColumn(colName, colType, false);
                            LANDETROLog.LogInfo("Added dynamic column {0} of type {1}", colName, colType.ToString());
                        }


                        // The column may already exist as Int64, for example if an Int64 field
                        // created it. In that case the value is widened so the stored bytes match
                        // the column width: "42" becomes 8 bytes instead of 4.
                        if (TypeCode.Int64 == row.TableInfo.GetColumnType(row.TableInfo.GetColNoByName(colName)))
                        {
                            row.SetValue(colName, ByteConverter.ToByteArray((Int64)setValue));
                        }
                        else
                        {
                            row.SetValue(colName, ByteConverter.ToByteArray(setValue));
                        }
                    }
                }
                else if (fieldInfo.Type == TypeCode.Int64)
                {
                    Int64 setValue;
                    if (Int64.TryParse(value, out setValue))
                    {
                        if (!row.TableInfo.HasCol(colName))
                        {
                            TypeCode colType = TypeCode.Int64;
                            DLibAPI.MainDBaseGetTable("events").AddDynamicColumn(colName, colType, false);
                            LANDETROLog.LogInfo("Added dynamic column {0} of type {1}", colName, colType.ToString());
                        }

                        row.SetValue(colName, ByteConverter.ToByteArray(setValue));
                    }
                }
                else if (fieldInfo.Type == TypeCode.Double)
                {
                    // Unlike the other numeric branches, no column is created here, so the value
                    // is written only under the given column name as it stands.
                    Double setValue;
                    if (Double.TryParse(value, out setValue))
                    {
                        row.SetValue(colName, ByteConverter.ToByteArray(setValue));
                    }
                }
                else
                {
                    // The value is always passed in as a string, so it is stored as its string
                    // bytes. A null value throws here, and the exception is caught and logged
                    // below.
                    if (value.GetType().Name != "String")
                    {
                        LANDETROLog.LogError("ERROR: column {0} with value {1} does not match any type!", colName, value);
                    }
                    row.SetValue(colName, ByteConverter.ToByteArray(value.ToString()));
                }
            }
            catch (Exception e)
            {
                // Only this field is lost on failure, and the row is still added by ProcessFile.
                LANDETROLog.LogError("ERROR: faild to insert column {0} with value {1} for xml log, error: {2}", colName, value, e.Message);
            }
        }
    }
}
