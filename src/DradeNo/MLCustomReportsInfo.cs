using MAPILab.SfenmeBex.Statistics.Administration;
using MAPILab.SfenmeBex.Statistics.Reports.Helpers;
using MAPILab.SharePoint.Statistics.Administration;
using MAPILab.SharePoint.Statistics.Reports.Helpers;
using System.Collections.Generic;
using System.Data;

namespace DradeNo
{
    /// <summary>
    /// Helper class to read the custom reports xml stored in the configuration
    /// </summary>
    public static class MLCustomReportsInfo
    {

        /// <summary>
        /// Gets all reports.
        /// </summary>
        /// <returns>A list of <see cref="MLReportDefinition"/> that is stored in <see cref="MLConfig"/>.<see cref="MLConfig.CustomReports"/>.</returns>
        public static List<MLReportDefinition> GetAllReports()
        {
            var reportsList = new List<MLReportDefinition>();
            foreach (var repDefinition in MLConfig.Local.CustomReports)
            {
                // Every stored definition is parsed on each call, and one entry that fails to
                // parse stops the whole list.
                reportsList.Add(MLReportGenerator.GetReportDefinitionFromXml(repDefinition));
            }
            return reportsList;
        }

        /// <summary>
        /// Gets a specific report.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public static MLReportDefinition GetReport(int index)
        {
            // The index is passed straight to CustomReports with no range check, so out-of-range
            // values fail there rather than here.
            return MLReportGenerator.GetReportDefinitionFromXml(MLConfig.Local.CustomReports[index]);
        }

        /// <summary>
        /// Determines whether the given string is a valid XML or not.
        /// </summary>
        /// <param name="xmlContent">Content of the XML.</param>
        /// <returns>
        ///   <c>true</c> if [is valid XML] [the specified XML content]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidXml(string xmlContent)
        {
            try
            {
                // The parsed definition is discarded; only whether parsing throws decides the
                // result, so a string counts as valid exactly when it parses as a report
                // definition.
                MLReportGenerator.GetReportDefinitionFromXml(xmlContent);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Gets the custom reports' definitions as a datatable
        /// </summary>
        /// <returns>A <see cref="DataTable"/> instance</returns>
        public static DataTable GetReportsDataTable()
        {
            var data = new DataTable();
            data.Columns.Add("Index", typeof(int));
            data.Columns.Add("Code", typeof(string));
            data.Columns.Add("Title", typeof(string));
            data.Columns.Add("Category", typeof(string));
            // The running counter gives each row its 1-based position in the order GetAllReports
            // returns.
            var i = 0;
            foreach (var report in MLCustomReportsInfo.GetAllReports())
            {
                // Index is shown 1-based (i + 1), but GetReport takes a 0-based position in
                // CustomReports, so a displayed Index of 3 maps to GetReport(2).
                data.Rows.Add(i + 1, report.ReportCode, report.Title, report.Category.ToString());
                i++;
            }
            return data;
        }
    }
}
