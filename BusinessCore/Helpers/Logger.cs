using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using TELTATRA.BusinessCore.Interfaces;

namespace TELTATRA.BusinessCore.Helpers
{
    public enum LogType
    {
        Information,
        Error,
        TELTATRA_LOG_INFO,
        TELTATRA_LOG_WARNING,
        TELTATRA_LOG_ERROR,
        TELTATRA_LOG_VERBOSE
    }

    /// <summary>
    /// The event id written with an exception entry.
    /// </summary>
    public enum WIN911SystemEvent
    {
        None = 0,
        GenericException = 1000
    }

    /// <summary>
    /// Writes entries to the event log under the source named by the "logSource" setting.
    /// </summary>
    public static class Logger
    {
        private static string _source;

        public static void InitializeLogger(AppSettings settings)
        {
            _source = settings.TryGetValue("logSource", string.Empty);
        }

        public static void Log(LogType logType, string message)
        {
            Log(logType, 0, message);
        }

        public static void Log(LogType logType, int eventId, string message)
        {
            if (_source == null) InitializeLogger(new AppSettings(null, null));

            var entryType = logType switch
            {
                LogType.Error or LogType.TELTATRA_LOG_ERROR => EventLogEntryType.Error,
                LogType.TELTATRA_LOG_WARNING => EventLogEntryType.Warning,
                _ => EventLogEntryType.Information
            };

            try
            {
                EventLog.WriteEntry(_source, message, entryType, eventId);
            }
            catch (Exception exception)
            {
                Trace.WriteLine($"{logType}: {message} ({exception.Message})");
            }
        }

        public static void LogException(Exception exception, WIN911SystemEvent systemEvent = 0, string message = null,
            [CallerMemberName] string sourceMethod = null)
        {
            Log(LogType.Error, (int)systemEvent, $"{sourceMethod}: {message ?? exception.Message}\n{exception}");
        }

        public static void LogTrace([CallerMemberName] string sourceMethod = null)
        {
            Log(LogType.TELTATRA_LOG_VERBOSE, $"{sourceMethod} called");
        }
    }

    /// <summary>
    /// The ILogger handed to services and interceptors; entries go to Logger.
    /// </summary>
    public class RuntimeLogger : ILogger
    {
        public void LogException(Exception exception, WIN911SystemEvent systemEvent = 0, string message = null,
            [CallerMemberName] string sourceMethod = null)
        {
            Logger.LogException(exception, systemEvent, message, sourceMethod);
        }
    }
}
