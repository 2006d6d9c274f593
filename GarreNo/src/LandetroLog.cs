using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Diagnostics;

namespace GarreNo
{
	/// <summary>
	/// Defines the different types of messages that appear in the log
	/// file.
	/// </summary>
	public enum LANDETROLogType
	{
		/// <summary>
		/// Error message.
		/// </summary>
		gfilogError,

		/// <summary>
		/// Warning message.
		/// </summary>
		gfilogWarning,

		/// <summary>
		/// Informational message.
		/// </summary>
		gfilogInformation,

		/// <summary>
		/// Names other callers use for the same three types.
		/// </summary>
		Error = gfilogError,
		Warning = gfilogWarning,
		Information = gfilogInformation,
		Info = gfilogInformation
	}

	/// <summary>
	/// Summary description for LANDETROLog.
	/// </summary>
	public class LANDETROLog
	{
		/// <summary>
		/// Crmi Ini file.
		/// </summary>
		private const string CrmiIniFile = "crmiini.xml";

		/// <summary>
		/// The log api used for writing the entries.
		/// </summary>
		private static ILogApi m_logApi;

		/// <summary>
		/// Gets the log api for LANDETROLog. Mainly if there is a
		/// the concern that another API is required for LANDETROLog, then other
		/// information can be obtained from that api that we want to expose.
		/// At the moment this api is not needed but may be necessary in the future.
		/// </summary>
		internal static DefaultLogApi DefLogApi 
		{ 
			get 
			{
				// When a replacement backend was loaded, this returns null. Every setting below
				// then reads a default and ignores writes.
				if (m_logApi is DefaultLogApi) 
				{
 					return (DefaultLogApi)m_logApi;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets or sets the maximum size of the log file before it is 
		/// backed up.
		/// </summary>
		public static int MaxFileSize
		{
			get 
			{
				// Make sure we can use the default
				if (DefLogApi != null) 
				{
					return DefLogApi.MaxFileSize;
				}
				// -1 tells the caller that no default backend is active.
				return -1;
			}
			set 
			{
				// Make sure we can use the default
				if (DefLogApi != null) 
				{
					DefLogApi.MaxFileSize = value;
				}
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
		public static string LogFile
		{
			get 
			{
				if (DefLogApi != null) 
				{
					return DefLogApi.LogFile;
				}
				return "";
			}
			set 
			{
				if (DefLogApi != null) 
				{
					DefLogApi.LogFile = value;
				}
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
				// Make sure we can use the default
				if (DefLogApi != null) 
				{
					return DefLogApi.MaxBackupFiles;
				}
				return -1;
			}
			set 
			{
				// Make sure we can use the default
				if (DefLogApi != null) 
				{
					DefLogApi.MaxBackupFiles = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether we have debug enabled or not.
		/// </summary>
		public static bool IsDebugEnabled 
		{
			get 
			{
				// This reports false, not an error, when a replacement backend is in use.
				return (DefLogApi != null && DefLogApi.IsDebugEnabled);
			}
			set 
			{
				if (DefLogApi != null) 
				{
					DefLogApi.IsDebugEnabled = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether to log the stack trace related
		/// to error messages.
		/// </summary>
		public static bool LogStackTraceOnErrors 
		{
			get 
			{
				return (DefLogApi != null && DefLogApi.LogStackTraceOnErrors);
			}
			set 
			{
				if (DefLogApi != null) 
				{
					DefLogApi.LogStackTraceOnErrors = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether to store entries in the memory buffer
		/// when debug is disabled.
		/// </summary>
		public static bool UseBufferWhenDebugIsDisabled 
		{
			get 
			{
				return (DefLogApi != null && DefLogApi.UseBufferWhenDebugIsDisabled);
			}
			set 
			{
				if (DefLogApi != null) 
				{
					DefLogApi.UseBufferWhenDebugIsDisabled = value;
				}
			}
		}

		/// <summary>
		/// Gets and sets the buffer size for the api.
		/// </summary>
		public static int BufferSize
		{
			get 
			{
				if (DefLogApi != null) 
				{
					// This reads the buffer directly, without the lock that
					// DefaultLogApi.BufferSize takes.
					return DefLogApi.Buffer.BufferSize;
				}
				
				return -1;
			}
			set 
			{
				if (DefLogApi != null) 
				{
					DefLogApi.Buffer.BufferSize = value;
				}
			}
		}

		/// <summary>
		/// Intializes the api object.
		/// </summary>
		static LANDETROLog()
		{
			// Initialize the API
			InitializeApi();
		}

		/// <summary>
		/// Calms down FxCop.
		/// </summary>
		public static void InitializeLogging()
		{
		}

		/// <summary>
		/// Initializes the API 
		/// </summary>
		private static void InitializeApi()
		{
			string iniFile = null;
			string dir = Path.GetDirectoryName(Assembly.GetAssembly(typeof(LANDETROLog)).Location);
			iniFile = dir + "\\" + CrmiIniFile;

			// Does the file exist
			if (File.Exists(iniFile)) 
			{
				XmlDocument doc = new XmlDocument();
				// A null resolver keeps external entities or DTDs from being fetched while the
				// settings are read.
				doc.XmlResolver = null;
				try 
				{
					doc.Load(iniFile);	
					XmlNode logApi = doc.SelectSingleNode("Initialization/LogApi");

					// Make sure we can use the default.
					if (logApi != null)
					{
						try 
						{
							// The backend path is taken relative to this library's directory.
							string fullPath = dir + "\\" + logApi.InnerText;
							// Any failure while loading or scanning the assembly is ignored, and
							// the default backend is used.
							Assembly asm = Assembly.LoadFrom(fullPath);
							
							// Try to find the ILogApi class in the assembly
							foreach (Type objType in asm.GetTypes()) 
							{
								// Only public, concrete types can be created with
								// Activator.CreateInstance here, and they need a public
								// parameterless constructor.
								if (objType.IsPublic && !objType.IsAbstract) 
								{
									// check the interface for the class.
									Type[] iTypes = objType.GetInterfaces();
									foreach (Type type in iTypes) 
									{
										// The match is by interface name only, in any namespace.
										// If several types match, the last one created wins.
										if ("ILogApi" == type.Name) 
										{
											// Create an instance of that class
											m_logApi = (ILogApi)Activator.CreateInstance(objType);
										}
									}
								}
							}
						}
						catch(Exception) 
						{
							// Unable to load log api, let it continue.
						}
					}
				}
				catch (Exception ex) 
				{
					Trace.WriteLine("Failed to load debug info " + ex.Message);
				}
			}

			// If we haven't successfully loaded the log api then use the default
			if (m_logApi == null) 
			{
				// The default backend is also used when the settings file is missing or names
				// nothing.
				m_logApi = new DefaultLogApi();
			}
		}

		/// <summary>
		/// Writes an entry based on the log type. ie. Information, Warning or error.
		/// </summary>
		/// <param name="logType"></param>
		/// <param name="message"></param>
		/// <param name="param"></param>
		public static void LogEntry(LANDETROLogType logType, string message, params object[] param)
		{
			// m_logApi is set in the static constructor and is never null after it, unless the
			// DefaultLogApi constructor throws.
			m_logApi.LogEntry(logType, message, param);
		}

		/// <summary>
		/// Writes an error message to the log file. A null param (callers write
		/// LogInfo(text, null)) stands for no parameters, as in LogWarning and LogInfo.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="param"></param>
		public static void LogError(string message, params Object[] param)
		{
			m_logApi.LogError(message, param ?? new object[0]);
		}

		/// <summary>
		/// Writes a warning message to the log file.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="param"></param>
		public static void LogWarning(string message, params Object[] param)
		{
			m_logApi.LogWarning(message, param ?? new object[0]);
		}

		/// <summary>
		/// Writes an information message to the log file.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="param"></param>
		public static void LogInfo(string message, params Object[] param)
		{
			m_logApi.LogInfo(message, param ?? new object[0]);
		}

		/// <summary>
		/// Writes an exception to the log file as an error.
		/// </summary>
		/// <param name="ex"></param>
		public static void LogException(Exception ex)
		{
			m_logApi.LogError("Exception: {0}", ex);
		}

		/// <summary>
		/// Writes a message and an exception to the log file as an error.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="ex"></param>
		public static void LogExceptionEx(string message, Exception ex)
		{
			m_logApi.LogError("{0} Exception: {1}", message, ex);
		}

		/// <summary>
		/// Writes an exception to the log file as a warning.
		/// </summary>
		/// <param name="ex"></param>
		public static void LogExceptionAsWarning(Exception ex)
		{
			m_logApi.LogWarning("Exception: {0}", ex);
		}
	}
}
