/*
 * Serializes the local configuration's custom report definitions to an XML string with ToXmlString
 * and writes that text to the file named by the required -path parameter. The import command reads
 * files of this kind back with MLCustomXmlReports.FromXmlString.
 */
using System.Management.Automation;
using MAPILab.SharePoint.Statistics.Administration;
using MAPILab.SharePoint.Statistics.Common;
using System.IO;
using Microsoft.SharePoint.Administration;

namespace HarePoint.Analytics.Utility.Commands.CustomReports
{
    [Command("custom-reports-export", "Exporting all custom reports in the destination xml-file")]
    public class ExportCustomReport : CommandBase
    {
        [CommandParameter("-path", true)]
        public string Path { get; set; }

        protected override void BeginProcessing()
        {
            WriteObject("Exporting custom reports...");
        }

        protected override void ProcessRecord()
        {
            MLConfig config = MLConfig.Local;
            // Export custom report definitions

            string customReports = MLConfig.Local.CustomReports.ToXmlString();
            // WriteAllText creates the file, or overwrites an existing file at Path with the new
            // XML.
            File.WriteAllText(Path, customReports);
        }

        protected override void EndProcessing()
        {
            WriteObject("Done.");
        }

    } // ClASS
}
