/*
 * Writes category and message as one trace information line, e.g. "Audit: saved".
 */
using System.Diagnostics;

namespace Transportes.Global.Common
{
    public enum LoggingCategoryType { Audit }

    public static class LoggingHelper
    {
        public static void Information(string message, LoggingCategoryType category)
        {
            Trace.TraceInformation("{0}: {1}", category, message);
        }
    }
}
