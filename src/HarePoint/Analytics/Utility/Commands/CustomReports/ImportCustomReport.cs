/*
 * Reads an XML file of custom report definitions, parses it with MLCustomXmlReports.FromXmlString,
 * adds each parsed report to the local configuration's collection, and then saves the
 * configuration. A missing file is written as an error and ends the record with nothing changed.
 */
using System;
using System.Linq;
using System.Management.Automation;
using MAPILab.SharePoint.Statistics.Administration;
using MAPILab.SharePoint.Statistics.Common;
using System.IO;
using Microsoft.SharePoint.Administration;

namespace HarePoint.Analytics.Utility.Commands.CustomReports
{
    [Command("custom-reports-import", "Importing custom reports from xml file")]
    public class ImportCustomReport : CommandBase
    {
        [CommandParameter("-path", true)]
        public string Path { get; set; }

        protected override void BeginProcessing()
        {
            WriteObject("Importing custom reports...");
        }

        protected override void ProcessRecord()
        {
            MLConfig config = MLConfig.Local;
            // Checked before reading, so a wrong path produces a written error and an early return
            // instead of an exception from ReadAllText.
            if (!File.Exists(Path))
            {
                WriteError(new Exception("File " + Path + " not found."));
                return;
            }

            string customReportsXmlString = File.ReadAllText(Path);
            MLCustomXmlReports customXmlReports = MLCustomXmlReports.FromXmlString(customReportsXmlString);

            foreach (var custReport in customXmlReports)
            {
                    // Each parsed report is passed to Add without first checking for an existing
                    // report with the same code, so the collection's Add decides what happens to
                    // duplicates.
                    config.CustomReports.Add(custReport);
            }

            config.Update();

        }

        protected override void EndProcessing()
        {
            WriteObject("Done.");
        }

    } // ClASS
}
