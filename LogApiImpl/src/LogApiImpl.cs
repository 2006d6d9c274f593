/*
 * Forwards log calls to static LANDETROLog methods, either by a severity chosen at runtime in
 * LogEntry or through a fixed-severity method.
 */
using GarreNo;

/// <summary>
/// Thin adapter exposing LANDETROLog through ILogApi; members are virtual so callers or tests can
/// override routing per severity.
/// </summary>
public class LogApiImpl : ILogApi
{
    public virtual void LogEntry(LANDETROLogType logType, string message, params object[] @params)
    {
        // A logType outside Error, Warning and Info matches no case, so nothing is logged and
        // nothing is thrown.
        switch (logType)
        {
            case LANDETROLogType.Error:
                LANDETROLog.LogError(message, @params);
                break;
            case LANDETROLogType.Warning:
                LANDETROLog.LogWarning(message, @params);
                break;
            case LANDETROLogType.Info:
                LANDETROLog.LogInfo(message, @params);
                break;
        }
    }

    /// <summary>
    /// LogEntry calls LANDETROLog directly, so overriding these methods does not change what
    /// LogEntry logs.
    /// </summary>
    public virtual void LogInfo(string message, params object[] @params)
    {
        LANDETROLog.LogInfo(message, @params);
    }

    public virtual void LogWarning(string message, params object[] @params)
    {
        LANDETROLog.LogWarning(message, @params);
    }

    public virtual void LogError(string message, params object[] @params)
    {
        LANDETROLog.LogError(message, @params);
    }
}
