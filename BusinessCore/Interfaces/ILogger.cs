using System;
using TELTATRA.BusinessCore.Helpers;

namespace TELTATRA.BusinessCore.Interfaces
{
    public interface ILogger
    {
        void LogException(Exception exception, WIN911SystemEvent systemEvent = 0, string message = null, string sourceMethod = null);
    }
}
