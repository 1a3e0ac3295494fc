/*
 * Writes a Windows event log entry under the source "Program", using the enum value as the event
 * ID.
 */
using System.Diagnostics;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Utils
{
    public static class EventLogUtils
    {
        private const string EventSource = "Program";

        public static void WriteEntryInEvents(string message, EventLogEntryType type, WindowsEventCodes code)
        {
            EventLog.WriteEntry(EventSource, message, type, (int) code);
        }
    }
}
