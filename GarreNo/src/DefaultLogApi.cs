using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Diagnostics;
using System.IO.Compression;

namespace GarreNo
{
	/// <summary>
	/// Summary description for DefaultLogApi.
	/// </summary>
	internal class DefaultLogApi : ILogApi
	{
		/// <summary>
		/// Log file title.
		/// </summary>
		private const string LOG_FILE_TITLE = 
			"Date, Time,  Milliseconds, Log Level,  Process ID,  Thread ID,  Event Type,  Source, Class, Method, Description\n\n";

		/// <summary>
		/// Crmi Ini file.
		/// </summary>
		private const string CrmiIniFile = "crmiini.xml";

		/// <summary>
		/// Default buffer size.
		/// </summary>
		private const int defaultBufferSize = 300;

		/// <summary>
		/// Stream where the log information will be written to.
		/// </summary>
		private FileStream fileStream;

		/// <summary>
		/// Writer for the log information.
		/// </summary>
		private StreamWriter listener;

		/// <summary>
		/// Log type names, these are the same as the LANDETROLogType enum.
		/// </summary>
		private string[] logTypeNames;

		/// <summary>
		/// Id for the current process.
		/// </summary>
		private int currentProcessId;

		/// <summary>
		/// String buffer.
		/// </summary>
		private StringBuffer buffer;

		/// <summary>
		/// Current log file.
		/// </summary>
		private string logFile;

		/// <summary>
		/// Debug folder.
		/// </summary>
		private string debugFolder = "";

		/// <summary>
		/// Max file size for the log file.
		/// </summary>
		private int maxFileSize = 5242880;

		/// <summary>
		/// Maximum number of backup files before losing the older files.
		/// </summary>
		private int maxBackupFiles = 5;

		/// <summary>
		/// Is debug enabled?
		/// </summary>
		private bool isDebugEnabled = true;

		/// <summary>
		/// Should we log the stack trace when errors occured?
		/// </summary>
		private bool logStackTraceOnErrors = true;

		/// <summary>
		/// Should we store information in the memory buffer when
		/// debug is disabled.
		/// </summary>
		private bool useBufferWhenDebugIsDisabled = true;

		/// <summary>
		/// Gets and sets the buffered version of the log file.
		/// </summary>
		internal StringBuffer Buffer
		{
			get {return buffer;}
			set {buffer = value;}
		}

		#region Public methods

		/// <summary>
		/// Gets or sets the maximum size of the log file before it is 
		/// backed up.
		/// </summary>
		public int MaxFileSize
		{
			get 
			{
				return maxFileSize;
			}
			set 
			{
				maxFileSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the log file name. Note that if this value is not set then the log file name
		/// will be the name of the current process with a .csv extension.
		/// The log file will be created wherever the ILogAPI is installed.
		///
		/// eg. if ILogApi is located at C:\Main\Ingredients\Crmi.Lib.IE.dll then 
		/// the log file will be C:\Main\Ingredients\DebugLogs\processmodulename.csv
		/// </summary>
		public string LogFile
		{
			get 
			{
				// Build up the log file if one has not been setup yet.
				if (logFile == null) 
				{
					string logFileName = "Log.csv";
					// The default log folder is DebugLogs beside this library, not beside the
					// running executable.
					string dir = Path.GetDirectoryName(Assembly.GetAssembly(typeof(LANDETROLog)).Location);
					string logDir = dir + "\\DebugLogs";

					try 
					{
						// A DebugFolder value in the ini file replaces the default folder
						// entirely.
						if (debugFolder.Length > 0) 
						{
							logDir = debugFolder;
						}
					} 
					catch 
					{}

					try 
					{
						// This gives "log" plus the process module name, e.g. "logFoo.exe" becomes
						// "logFoo". If ".exe" is absent, Remove throws and the name stays
						// "Log.csv".
						// Under Mono the main module is the runtime itself, so the program's file
						// name is taken from the domain (whose name is the path mono-service was
						// given).
						logFileName = "log" + Path.GetFileName(AppDomain.CurrentDomain.FriendlyName);
						logFileName = logFileName.Remove(logFileName.IndexOf(".exe"), 4);
					}
					catch
					{}

					// The path is cached after the first call. A later change to debugFolder has
					// no effect unless LogFile is set to null.
					logFile = logDir + "\\" + logFileName + ".csv";
					try 
					{
						Directory.CreateDirectory(logDir);
					} 
					catch 
					{}
				}

				return logFile;
			}
			set 
			{
				logFile = value;
			}
		}

		/// <summary>
		/// Gets or sets maximum backup files. Once the maximum exists then 
		/// older backup files will be deleted.
		/// </summary>
		public int MaxBackupFiles
		{
			get 
			{
				return maxBackupFiles;
			}
			set 
			{
				maxBackupFiles = value;
			}
		}

		/// <summary>
		/// Gets or sets whether we have debug enabled.
		/// </summary>
		public bool IsDebugEnabled 
		{
			get 
			{
				return isDebugEnabled;
			}
			set 
			{
				isDebugEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to log the stack trace related
		/// to error messages.
		/// </summary>
		public bool LogStackTraceOnErrors 
		{
			get 
			{
				return logStackTraceOnErrors;
			}
			set 
			{
				logStackTraceOnErrors = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to store entries in the memory buffer
		/// when debug is disabled.
		/// </summary>
		public bool UseBufferWhenDebugIsDisabled 
		{
			get 
			{
				return useBufferWhenDebugIsDisabled;
			}
			set {useBufferWhenDebugIsDisabled = value;}
		}

		/// <summary>
		/// Gets and sets the buffer size for the api.
		/// </summary>
		public int BufferSize
		{
			get {return buffer.BufferSize;}
			set
			{
				lock(buffer)
				{
					buffer.BufferSize = value;
				}
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor for the DefaultLogApi class.
		/// Loads the debug info.
		/// </summary>
		internal DefaultLogApi()
		{
			LoadDebugInfo();
			// The process id is captured once and written on every line.
			currentProcessId = Process.GetCurrentProcess().Id;
			logTypeNames = new string[3]{"error", "warning", "information"};
			buffer = new StringBuffer(defaultBufferSize);

			// This must run after LoadDebugInfo, because LogFile builds its path from debugFolder,
			// which is read from the ini file.
			InitializeLogFile();
		}
		#endregion

		/// <summary>
		/// Initializes the log file.
		/// </summary>
		private void InitializeLogFile()
		{
			// Open the file
			try 
			{
				// A new file gets the header line, while an existing file is appended to without
				// one.
				if (File.Exists(LogFile) == false) 
				{
					// create the file and
					fileStream = new FileStream(LogFile, FileMode.CreateNew);
					listener = new StreamWriter(fileStream);
					// AutoFlush keeps entries on disk even if the process ends without closing the
					// writer.
					listener.AutoFlush = true;
					listener.Write(LOG_FILE_TITLE);
				}
				else 
				{
					fileStream = new FileStream(LogFile, FileMode.Append);
					listener = new StreamWriter(fileStream);
					listener.AutoFlush = true;
				}
			} 
			catch (Exception ex) 
			{
				// log a failure to the trace log.
				Trace.WriteLine("Module: " + Process.GetCurrentProcess().MainModule.ModuleName + 
					" Exception " + ex.Message);
				// With a null listener, later writes throw inside LogEntryEx's catch and fall back
				// to Trace.
				listener = null;
			}
		}

		/// <summary>
		/// Initialize method. 
		/// </summary>
		public void InitializeLogging()
		{
		}

		/// <summary>
		/// this method will look for a file called crmiini.xml that is located in the same
		/// directory as this library. It will read the information out of the xml file and
		/// it will assign the information to the local variables.
		/// </summary>
		private void LoadDebugInfo()
		{

			string iniFile = null;
			string dir = Path.GetDirectoryName(Assembly.GetAssembly(typeof(LANDETROLog)).Location);
			iniFile = dir + "\\" + CrmiIniFile;

			// Does the file exist
			if (File.Exists(iniFile)) 
			{
				XmlDocument doc = new XmlDocument();
				// A null resolver stops the settings file from pulling in external entities or
				// DTDs.
				doc.XmlResolver = null;
				try 
				{
					doc.Load(iniFile);
					XmlNode debugFolderNode = doc.SelectSingleNode("Initialization/DebugFolder");
					XmlNode isDebugNode = doc.SelectSingleNode("Initialization/Debug");
				
					// Assign the debug folder if one exists
					if (debugFolderNode != null)
					{
						debugFolder = debugFolderNode.InnerText;
						// Do the folder substitution
						debugFolder = debugFolder.Replace("%HOME_FOLDER%", dir);
					}

					// Is debug enabled, default enabled
					if (isDebugNode != null)
						isDebugEnabled = isDebugNode.InnerText == "1";
				}
				catch (Exception ex) 
				{
					Trace.WriteLine("Failed to load debug info " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Writes an entry based on the log type. ie. Information, Warning or error.
		/// </summary>
		/// <param name="logType"></param>
		/// <param name="message"></param>
		/// <param name="param"></param>
		public void LogEntry(LANDETROLogType logType, string message, params object[] param)
		{
			// With debug off, non-error entries go only to the memory buffer or are dropped.
			// Errors fall through and are always written.
			if (isDebugEnabled == false && logType != LANDETROLogType.gfilogError) 
			{
				// don't log entry, add the line in the buffered version of the
				// log file instead.
				if (useBufferWhenDebugIsDisabled) 
				{
					AddLineToBuffer(logType, String.Format(message, param));
				}
				return;
			}
			else if (isDebugEnabled == false && useBufferWhenDebugIsDisabled) 
			{
				// Flush the buffer since this is an error and log the actual message.
				FlushBuffer();
			}
			
			// String.Format throws on a malformed format string. That exception reaches the
			// caller, because it is raised outside LogEntryEx's catch.
			LogEntryEx(logType, String.Format(message, param));
		}

		/// <summary>
		/// Writes an error message to the log file.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="param"></param>
		public void LogError(string message, params Object[] param)
		{
			// Before an error is written, the buffered recent entries are flushed ahead of it, so
			// the file shows what led up to the error.
			if (isDebugEnabled == false && useBufferWhenDebugIsDisabled) 
			{
				// Flush the buffer since this is an error and log the actual message.
				FlushBuffer();
			}
			LogEntryEx(LANDETROLogType.gfilogError, String.Format(message, param));
		}

		/// <summary>
		/// Writes a warning message to the log file.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="param">The param containing the method info.</param>
		public void LogWarning(String message, params Object[] param)
		{
			if (isDebugEnabled == false) 
			{
				if (useBufferWhenDebugIsDisabled) 
				{
					AddLineToBuffer(LANDETROLogType.gfilogWarning, String.Format(message, param));
				}

				return;
			}
			
			LogEntryEx(LANDETROLogType.gfilogWarning, String.Format(message, param));
		}

		/// <summary>
		/// Writes an information message to the log file.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="param"></param>
		public void LogInfo(string message, params Object[] param)
		{
			if (isDebugEnabled == false) 
			{
				if (useBufferWhenDebugIsDisabled) 
				{
					AddLineToBuffer(LANDETROLogType.gfilogInformation, String.Format(message, param));
				}
				return;
			}

			LogEntryEx(LANDETROLogType.gfilogInformation, String.Format(message, param));
		}

		/// <summary>
		/// Writes a message to the log file and backsup the log
		/// file if neccesary.
		/// </summary>
		/// <param name="logType">The log type.</param>
		/// <param name="message">The message.</param>
		private void LogEntryEx(LANDETROLogType logType, string message) 
		{
			try 
			{
				// Has the log file grown to the max size.
				if (fileStream.Length > MaxFileSize) 
				{
					// The size is checked before each write, so a file can exceed MaxFileSize by
					// up to one entry before rotating.
					BackupLogFile();
				}

				lock(listener) 
				{
					// Retrieve the address of the caller.
					MethodBase mb = (new StackFrame(3)).GetMethod();

					// Retrieve the name of the assembly the method is located in.
					string assemblyName = mb.ReflectedType.Assembly.FullName;
					// This keeps the assembly's simple name, i.e. the FullName text before the
					// first comma.
					assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(","));

					 
					// The columns match LOG_FILE_TITLE. {2, 3} right-pads the milliseconds to
					// width 3. The process and thread ids are written in hex. logType indexes
					// logTypeNames, so the enum order must stay error, warning, information.
					listener.WriteLine("{0}, {1}, {2, 3}, {3}, {4:x}, {5:x}, {6,11}, {7}, {8}, {9}, {10}",
						DateTime.Now.ToString("yyyy-MM-dd"),
						DateTime.Now.ToString("HH:mm:ss"),
						DateTime.Now.Millisecond,
						(int)logType,
						currentProcessId,
						AppDomain.GetCurrentThreadId(),
						this.logTypeNames[(int)logType], 
						assemblyName,
						mb.ReflectedType.Name,
						mb.Name,
						message);
					
					// Should we log the stack trace?
					if (logType == LANDETROLogType.gfilogError && logStackTraceOnErrors) 
					{
						// Skipping 3 frames (this method, the api method and LANDETROLog) omits the logging frames from the dumped stack.
						StackTrace st = new StackTrace(3);
						listener.WriteLine("Call Stack listing:");
						listener.Write(st.ToString());
					}
				}
			} 
			catch 
			{
				// ok swallow the exception since we cannot really do anything about it.
				Trace.WriteLine(message);
			}
		}

		#region Backup log file methods

		/// <summary>
		/// Backs up the log file.
		/// </summary>
		private void BackupLogFile()
		{
			try 
			{
				lock(listener) 
				{
					// The size is re-read under the lock, so two threads that both saw a large
					// stream rotate only once.
					FileInfo fileInfo = new FileInfo(LogFile);
				
					// Only back up the file if is greater then the max file size
					if (fileInfo.Length > MaxFileSize) 
					{
						// The file must be closed before it is compressed and deleted.
						Uninitialize();
						string bakFileDest = GetNextBackupFile();
						// An empty name means no backup slot was found, and the log is deleted
						// without a copy.
						if (bakFileDest.Length > 0) 
						{
							ZipFile(LogFile, bakFileDest);
						}
						// The log is deleted, which resets its size even when no backup was
						// made. The log file is reopened even if the delete fails.
						try 
						{
							File.Delete(LogFile);
						}
						catch 
						{}
						InitializeLogFile();
					}
				}
			} 
			catch 
			{}
		}

		/// <summary>
		/// Zips the source file into the destination file.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="destination"></param>
		private void ZipFile(string source, string destination) 
		{
			
			try 
			{
				// Open the source
				FileStream fsSrc = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read);
				// The whole log is read into memory at once, so memory use grows with MaxFileSize.
				byte[] bSrcBuffer = new byte[fsSrc.Length];

				fsSrc.Read(bSrcBuffer, 0, bSrcBuffer.Length);
				FileStream fsDest;

				if (File.Exists(destination)) 
				{
					// Appending to an existing backup adds another gzip member after the earlier
					// ones, so one .gz file can hold several rotations.
					fsDest = new FileStream(destination, FileMode.Append, FileAccess.Write);
				}
				else 
				{
					fsDest = new FileStream(destination, FileMode.Create, FileAccess.Write);
				}

				GZipStream zOut = new GZipStream(fsDest, CompressionMode.Compress, true);
				zOut.Write(bSrcBuffer, 0, bSrcBuffer.Length);
				
				fsSrc.Close();
				zOut.Close();
				fsDest.Close();
			} 
			catch 
			{
				try 
				{
					// If compression fails, the raw text is copied over the destination
					// uncompressed, despite the .gz name.
					File.Copy(source, destination, true);
				}
				catch 
				{}
			}
		}
		
		/// <summary>
		/// Gets the next available backup file.
		/// </summary>
		/// <returns></returns>
		private string GetNextBackupFile() 
		{
			// This stays empty when maxBackupFiles is below 1, and the caller then skips the
			// backup.
			string fileName = "";
			string dir = Path.GetDirectoryName(LogFile);
			string sFileName = Path.GetFileNameWithoutExtension(LogFile);
			DateTime newestWriteTime = DateTime.MinValue;
			int newestFileIdx = -1;
				 
			// Loop through them and locate a file that is the right size.
			for (int i = 1; i <= maxBackupFiles; i++) 
			{
				// Build the backup file name.
				string fileNameEx = String.Format(@"{0}\{1}_{2}.bak.gz", dir, sFileName, i);

				if (File.Exists(fileNameEx)) 
				{
					// Check the size of the file and if it meets the criteria, use
					// the file
					FileInfo fi = new FileInfo(fileNameEx);

					// A backup smaller than MaxFileSize is reused, and the new data is appended to
					// it.
					if (fi.Length < MaxFileSize) 
					{
						fileName = fileNameEx;
						newestFileIdx = -1;
						// kick out.
						break;
					}
					else 
					{
						// determine the most recently written file as well.
						if (fi.LastWriteTimeUtc > newestWriteTime) 
						{
							newestFileIdx = i;
							newestWriteTime = fi.LastWriteTimeUtc;
						}
					}
				}
				else 
				{
					// The first missing slot number is used.
					fileName = fileNameEx;
					newestFileIdx = -1;
					break;
				}
			}

			// did everything fail, then create a new one.
			if (newestFileIdx != -1) 
			{
				// When every slot is full, the slot after the one chosen in the loop is used,
				// wrapping from maxBackupFiles back to 1. Its old contents are deleted first.
				if ((newestFileIdx + 1) > this.maxBackupFiles) 
				{
					newestFileIdx = 1;
				} 
				else 
				{
					newestFileIdx++;
				}

				string destFile = String.Format(@"{0}\{1}_{2}.bak.gz", dir, sFileName, newestFileIdx);
				// Delete the file if it exists.
				try 
				{
					File.Delete(destFile);
				}
				catch 
				{}
				
				fileName = destFile;
			}

			return fileName;
		}
		#endregion

		/// <summary>
		/// Closes the log file.
		/// </summary>
		private void Uninitialize() 
		{
			if (listener != null) 
			{
				listener.Close();
				listener = null;
			}

			if (fileStream != null) 
			{
				fileStream.Close();
				fileStream = null;
			}
		}

		#region Log buffer methods.

		private void AddLineToBuffer(LANDETROLogType logType, string message) 
		{
			lock(buffer) 
			{
				// This uses the same column layout as the file, but the source, class and method
				// columns are blank because no caller lookup is done here.
				buffer.AddString(String.Format("{0}, {1}, {2, 3}, {3}, {4:x}, {5:x}, {6,11}, {7}, {8}, {9}, {10}",
					DateTime.Now.ToString("yyyy-MM-dd"),
					DateTime.Now.ToString("HH:mm:ss"),
					DateTime.Now.Millisecond,
					(int)logType,
					currentProcessId,
					AppDomain.GetCurrentThreadId(),
					this.logTypeNames[(int)logType], 
					" ",
					" ",
					" ",
					message));
			}
		}

		/// <summary>
		/// Flushes the buffer volume into the file.
		/// </summary>
		private void FlushBuffer() 
		{
			try 
			{
				string allLogEntries = "";
				lock(buffer) 
				{
					// GetBuffer also empties the buffer, so each entry is flushed only once.
					allLogEntries = buffer.GetBuffer();
				}
 
				if (allLogEntries.Length > 0) 
				{
					// Has the log file grown to the max size.
					if (fileStream.Length > MaxFileSize) 
					{
						BackupLogFile();
					}

					// Write out the whole buffer.
					lock(listener) 
					{
						// The buffered text already ends in "\n", so WriteLine leaves a blank line
						// after the block.
						listener.WriteLine(allLogEntries);
					}
				}
			}
			catch {}
		}
		#endregion
	}
}
