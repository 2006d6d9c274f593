/*
 * Wrappers around LANDETROLog that start each matching log call through the delegate's BeginInvoke
 * and return without waiting for it. EndInvoke is never called, so the caller does not see when
 * the call finishes or how it ends.
 */
using System;

namespace landetro.NSM
{
	public static class NSMLog
	{
		public static void LogError(string message, params object[] args)
		{
			Action act = new Action(() =>{
				LANDETROLog.LogError(message, args);
			});
			act.BeginInvoke(null, null);
		}
		public static void LogException(Exception ex)
		{
			Action act = new Action(() => {
				LANDETROLog.LogException(ex);
			});
			act.BeginInvoke(null, null);
		}
		public static void LogExceptionAsWarning(Exception ex)
		{
			Action act = new Action(() => {
				LANDETROLog.LogExceptionAsWarning(ex);
			});
			act.BeginInvoke(null, null);
		}
		public static void LogInfo(string message, params object[] args)
		{
			Action act = new Action(() => {
				LANDETROLog.LogInfo(message, args);
			});
			act.BeginInvoke(null, null);
		}
		public static void LogWarning(string message, params object[] args)
		{
			Action act = new Action(() => {
				LANDETROLog.LogWarning(message, args);
			});
			act.BeginInvoke(null, null);
		}


	}
}
