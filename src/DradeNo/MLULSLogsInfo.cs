/*
 * Reads diagnostic log entries through the SharePoint PowerShell snap-in and returns them as a
 * table or a text report. It also finds raw log files on a server and zips them. GetULSLogs builds
 * one `Get-SPLogEvent` script from a date range, an optional minimum level and fixed event-id and
 * area filters, runs it in a private runspace, and copies each result into a six-column table. The
 * file helpers resolve the farm's local log folder, expanding `%VAR%` tokens, and map it to a
 * server's administrative share. That lets files be chosen by their timestamps and then handed to
 * SaveUlsLogsToArchive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;
using System.Text.RegularExpressions;
using Ionic.Zip;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Data;
using Microsoft.SharePoint.Diagnostics;

namespace DradeNo
{
    public class MLULSLogsInfo
    {
        /// <summary>
        /// `All` means no level filter is sent. Every other member's name is passed as text to
        /// `-MinimumLevel`, for example `High` becomes `-MinimumLevel "High"`.
        /// </summary>
        public enum MsgLevel
        {
            All,
            Verbose,
            Medium,
            High,
            Information,
            Monitorable,
            Unexpected,
            Warning,
            Exception,
            Assert,
            Critical
        }
        /// <summary>
        /// Wildcard patterns matched with `-like` against each entry's EventId; they are joined
        /// with `-or` in the Where-Object filter built in GetULSLogs.
        /// </summary>
        private static string[] eventIds = new string[] { "rv*", "sv*", "ds*", "ak*", "em*", "vk*", "ip*" };
        public static string GetStr()
        {
            return string.Empty;
        }
        /// <summary>
        /// Column order here fixes the table layout. GetULSLogs fills cells by these same column
        /// names, so renaming one in CommonStrings keeps both in step.
        /// </summary>
        private  static DataTable GetUlsEmptyDataTable()
        {
            return new DataTable{
                Columns ={ 
                CommonStrings.UlsTblTime, 
                CommonStrings.UlsTblProcess, 
                CommonStrings.UlsTblArea, 
                CommonStrings.UlsTblEventId, 
                CommonStrings.UlsTblLevel,
                CommonStrings.UlsTblMessage
                  }
            };
        }
        /// <summary>
        /// Returns the schema-only table when nothing matches. Every row comes from one PowerShell
        /// invocation, so a large range is loaded into memory at once.
        /// </summary>
        public  static DataTable GetULSLogs(DateTime dtFrom, DateTime dtTo, MsgLevel lvl = MsgLevel.All)
        {
            DataTable dt = GetUlsEmptyDataTable();
            using (Runspace runSpace = RunspaceFactory.CreateRunspace())
            {
                runSpace.Open();
                PSSnapInException snapInException = null;
                // Commands like `Get-SPLogEvent` exist in the runspace only after this snap-in is
                // added; any failure is reported through snapInException, which is not inspected
                // afterwards.
                runSpace.RunspaceConfiguration.AddPSSnapIn("Microsoft.Sharepoint.Powershell", out snapInException);
                using (Pipeline cmd = runSpace.CreatePipeline())
                {
                    StringBuilder sbGetUlsCmd = new StringBuilder();
                    sbGetUlsCmd.Append("Get-SPLogEvent ");
                    // Dates and times use the current culture's short patterns, so the range is
                    // only as precise as those patterns show.
                    sbGetUlsCmd.AppendFormat("-StartTime \"{0} {1}\" -EndTime \"{2} {3}\" ", dtFrom.ToShortDateString(), dtFrom.ToShortTimeString(), dtTo.ToShortDateString(), dtTo.ToShortTimeString());
                    if (lvl != MsgLevel.All)
                        sbGetUlsCmd.AppendFormat("-MinimumLevel \"{0}\" ", lvl.ToString("G"));
                    StringBuilder sbWhere = new StringBuilder();
                    foreach (var evId in eventIds)
                    {
                        sbWhere.Append(string.Format("$_.EventId -like \"{0}\" -or ", evId));
                    }
                    if (sbWhere.Length > 0)
                        sbWhere.Remove(sbWhere.Length - 5, 4);
                    // Restricts results to one fixed Area name in addition to the event-id
                    // patterns.
                    sbWhere.Append("-and $_.Area -eq \"HarePoint Analytics\"");
                    sbGetUlsCmd.AppendFormat("| Where-Object {{{0}}} ", sbWhere.ToString());
                    cmd.Commands.AddScript(sbGetUlsCmd.ToString());
                    Collection<PSObject> results = cmd.Invoke();
                    // Invoke has already filled the results collection, so the runspace can be
                    // closed before the rows are read.
                    runSpace.Close();

                    foreach (PSObject psObject in results)
                    {
                        // Each result is cast straight to LogFileEntry; an object of any other
                        // type throws InvalidCastException here.
                        LogFileEntry entry = (LogFileEntry)psObject.ImmediateBaseObject;
                        DataRow dr = dt.NewRow();
                        dr[CommonStrings.UlsTblTime] = entry.Timestamp;
                        dr[CommonStrings.UlsTblProcess] = entry.Process;
                        dr[CommonStrings.UlsTblArea] = entry.Area;
                        dr[CommonStrings.UlsTblLevel] = entry.Level;
                        dr[CommonStrings.UlsTblEventId] = entry.EventID;
                        dr[CommonStrings.UlsTblMessage] = entry.Message;
                        dt.Rows.Add(dr);
                    }
                }
            }
            return dt;
        }

        public static string ReportULSLogs(DateTime from, DateTime to)
        {
            StringBuilder sbResult = new StringBuilder();
            // Produces a header such as `ULS Logs from <from> to <to>:` followed by a line break,
            // then the formatted table.
            sbResult.AppendFormat("{0}:{1}", string.Format("ULS Logs from {0} to {1}", from, to), Environment.NewLine);
            sbResult.Append(Helper.DataTableToFormattedString(GetULSLogs(from, to, MsgLevel.All)));
            return sbResult.ToString();
        }
        /// <summary>
        /// Uses the log location configured for the local server, with environment tokens expanded.
        /// </summary>
        public static string GetULSLogFolderPath()
        {
            return UpdateEnvironmentValues(SPDiagnosticsService.Local.LogLocation);
        }
        /// <summary>
        /// Replaces each `%NAME%` with that environment variable. A variable that is not set yields
        /// null, which makes Replace drop the token. Any exception is swallowed and the partly
        /// replaced string is returned.
        /// </summary>
        private static string UpdateEnvironmentValues(string sourcePath)
        {
            Regex envReg = new Regex("%([^%]+)%");
            string result = sourcePath;
            try
            {
                MatchCollection matches = envReg.Matches(sourcePath);
                if (matches.Count > 0)
                {
                    foreach (Match match in matches)
                    {
                        result = result.Replace(match.Groups[0].Value, Environment.GetEnvironmentVariable(match.Groups[1].Value));
                    }
                }
            }
            catch
            {
            }
            return result;
        }
        public static string[] GetUlsLogFilesForDates(string server, DateTime from, DateTime to, out long filesSizes)
        {
            string ulsPath = GetULSLogFolderPath();
            // Turns a local path into an administrative-share UNC path, e.g. `C:\Logs` on server
            // `S1` becomes `\\S1\C$\Logs`. The local farm's log folder is assumed to be the same
            // on the target server.
            string serverPath = string.Format(@"\\{0}\{1}", server, ulsPath.Replace(':', '$'));
            DirectoryInfo dirInfo = new DirectoryInfo(serverPath);
            List<string> resFilesList = new List<string>();
            filesSizes = 0;
            foreach (FileInfo fileInfo in dirInfo.GetFiles())
            {
                // A file is kept if it was created before `from` but written after it, so it spans
                // the start. It is also kept if it was created within `[from, to]`. filesSizes is
                // the total byte length of the kept files.
                if (((fileInfo.CreationTime < from && fileInfo.LastWriteTime > from) || (fileInfo.CreationTime <= to && fileInfo.CreationTime >= from)))
                {
                    resFilesList.Add(Path.Combine(serverPath, fileInfo.Name));
                    filesSizes += fileInfo.Length;
                }
            }
            return resFilesList.ToArray();
        }

        public static void SaveUlsLogsToArchive(string[] files, string archiveName)
        {
            using (ZipFile zip = new ZipFile(archiveName))
            {
                // The empty directory argument places every file at the archive root, without its
                // folder path; Save then writes the archive to archiveName.
                zip.AddFiles(files, string.Empty);
                zip.Save();
            }
        }
    }
}
