// Stand-in for SharePoint's ULS log entry, as returned by Get-SPLogEvent.
using System;

namespace Microsoft.SharePoint.Diagnostics
{
    /// <summary>
    /// Unlike SharePoint's entry, this has no Category, ThreadID or Correlation.
    /// </summary>
    public sealed class LogFileEntry
    {
        internal LogFileEntry(DateTime timestamp, string process, string area, string eventId, string level, string message)
        {
            Timestamp = timestamp;
            Process = process;
            Area = area;
            EventID = eventId;
            Level = level;
            Message = message;
        }

        public DateTime Timestamp { get; }
        public string Process { get; }
        public string Area { get; }
        public string EventID { get; }
        public string Level { get; }
        public string Message { get; }
    }
}
