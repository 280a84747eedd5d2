// Stand-in for SharePoint's Get-SPLogEvent cmdlet: reads the ULS logs (*.log) of the diagnostics log location.
using System;
using System.Globalization;
using System.IO;
using System.Management.Automation;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Diagnostics;

namespace Microsoft.SharePoint.PowerShell
{
    /// <summary>
    /// Only StartTime, EndTime and MinimumLevel are taken here; SharePoint's cmdlet has more
    /// parameters, such as Directory.
    /// </summary>
    [Cmdlet("Get", "SPLogEvent")]
    public sealed class GetSPLogEvent : Cmdlet
    {
        // Lowest to highest.
        static readonly string[] Levels = { "Verbose", "Medium", "High", "Information", "Monitorable", "Unexpected", "Warning", "Exception", "Assert", "Critical" };

        [Parameter]
        public DateTime StartTime { get; set; } = DateTime.MinValue;

        [Parameter]
        public DateTime EndTime { get; set; } = DateTime.MaxValue;

        [Parameter]
        public string MinimumLevel { get; set; }

        protected override void ProcessRecord()
        {
            int minRank = 0;
            if (MinimumLevel != null && (minRank = Rank(MinimumLevel)) < 0)
                throw new ArgumentException($"'{MinimumLevel}' is not a valid level. Valid levels: {string.Join(", ", Levels)}.", nameof(MinimumLevel));
            string folder = SPDiagnosticsService.Local.LogLocation;
            string[] files = Directory.GetFiles(folder, "*.log");
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                bool header = true;
                foreach (string line in File.ReadLines(file))
                {
                    // Header: Timestamp, Process, TID, Area, Category, EventID, Level, Message, Correlation.
                    string[] f = line.Split('\t');
                    if (header || f.Length < 8)
                    {
                        header = false;
                        continue;
                    }
                    if (!DateTime.TryParseExact(f[0].Trim(), "MM/dd/yyyy HH:mm:ss.ff", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time)
                        || time < StartTime || time > EndTime)
                        continue;
                    string level = f[6].Trim();
                    if (MinimumLevel == null || Rank(level) >= minRank)
                        WriteObject(new LogFileEntry(time, f[1].Trim(), f[3].Trim(), f[5].Trim(), level, f[7].Trim()));
                }
            }
        }

        static int Rank(string level)
        {
            return Array.FindIndex(Levels, l => l.Equals(level, StringComparison.OrdinalIgnoreCase));
        }
    }
}
