/*
 * Removes one custom report, identified by the required -code parameter, from the local
 * configuration. The command tells the user whether a report with that code was found, and then
 * saves the configuration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using MAPILab.SharePoint.Statistics.Administration;
using Microsoft.SharePoint.Administration;

namespace HarePoint.Analytics.Utility.Commands.CustomReports
{
    [Command("custom-reports-remove", "Remove selected custom reports from Report's Dashboard")]
    public class RemoveCustomReport : CommandBase
    {
        [CommandParameter("-code", true)]
        public string Code { get; set; }

        protected override void BeginProcessing()
        {
            WriteObject("Deleting custom reports...");
        }

        protected override void ProcessRecord()
        {
            MLConfig config = MLConfig.Local;
            // Remove returns false when no report has this code, and the command reports that case
            // instead of failing.
            bool isRemoved = config.CustomReports.Remove(Code);
            if (isRemoved)
                WriteObject("Report " + Code + " was successfully removed.");
            else
                WriteObject("Report " + Code + " was not found.");

            // Update runs on both branches, so the configuration is saved even when nothing was
            // removed.
            config.Update();
        }

        protected override void EndProcessing()
        {
            WriteObject("Done.");
        }

    } // ClASS
}
