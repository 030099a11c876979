using CertificateHelper;

namespace MiviLor.Helpers
{
    /// <summary>
    /// The ILogger of the utility: entries go to its log file.
    /// </summary>
    public class ScuLogger : LogEntryLogger
    {
    }
}
