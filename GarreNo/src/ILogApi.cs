using System;

namespace GarreNo
{
	/// <summary>
	/// Summary description for ILogApi.
	/// </summary>
	public interface ILogApi
	{
		/// <summary>
		/// Method writes log entry based on the log type.
		/// </summary>
		/// <param name="logType"></param>
		/// <param name="message"></param>
		/// <param name="param"></param>
		void LogEntry(LANDETROLogType logType, string message, params object[] param);

		/// <summary>
		/// Method writes log entry as an error.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="param">The param containing the method info.</param>
		void LogError(string message, params Object[] param);

		/// <summary>
		/// Method writes log entry as a warning.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="param">The param containing the method info.</param>
		void LogWarning(string message, params Object[] param);

		/// <summary>
		/// Method writes log entry as an informational message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="param">The param containing the method info.</param>
		void LogInfo(string message, params Object[] param);
	}
}
