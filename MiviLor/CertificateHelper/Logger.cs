using System;
using System.IO;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.BusinessCore.Interfaces;

namespace CertificateHelper
{
    /// <summary>
    /// Writes to the utility's log file in the temp folder.
    /// </summary>
    public static class Logger
    {
        private static readonly object FileLock = new object();

        /// <summary>
        /// Answers whether the entry was written.
        /// </summary>
        public static bool WriteLogEntry(string entry)
        {
            try
            {
                lock (FileLock)
                    File.AppendAllText(Path.Combine(Path.GetTempPath(), "TELTATRA Security Configuration.log"),
                        $"{DateTime.Now} - {entry}{Environment.NewLine}");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// An ILogger that writes to the utility's log file.
    /// </summary>
    public class LogEntryLogger : ILogger
    {
        public void LogException(Exception exception, WIN911SystemEvent systemEvent = 0, string message = null, string sourceMethod = null)
        {
            Logger.WriteLogEntry($"{sourceMethod}: {message ?? exception.Message}\n{exception}");
        }
    }
}
