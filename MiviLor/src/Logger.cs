/*
 * Appends timestamped lines to a fixed log file in the temp folder, writing an empty entry as a
 * bare blank line.
 */
using System;
using System.IO;

namespace MiviLor
{
  public static class Logger
  {
    public static void WriteLogEntry(string entry)
    {
      using (StreamWriter w = File.AppendText(Path.GetTempPath() + "TELTATRA Security Configuration.log"))
      {
        if (entry.Length == 0)
        {
          w.WriteLine("");
          return;
        }
        w.WriteLine("{0} - {1}", DateTime.Now, entry);
      }
    }
  }
}
