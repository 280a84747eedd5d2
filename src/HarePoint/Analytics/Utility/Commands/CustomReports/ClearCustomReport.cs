/*
 * Empties the local configuration's custom report collection and saves it. Start and finish
 * messages written to the pipeline bracket the work, and the command takes no parameters.
 */
using System.Management.Automation;
using Microsoft.SharePoint.Administration;

namespace HarePoint.Analytics.Utility.Commands.CustomReports
{
    [Command("clear-custom-reports", "Clears all custom reports in the Report's dashboard")]
    public class ClearCustomReport : CommandBase
    {
        protected override void BeginProcessing()
        {
            WriteObject("Deleting all custom reports...");
        }

        protected override void ProcessRecord()
        {
            MAPILab.SharePoint.Statistics.Administration.MLConfig config = MAPILab.SharePoint.Statistics.Administration.MLConfig.Local;
            // Clear changes the collection held by this config object, and the following Update
            // call stores the emptied collection in the configuration.
            config.CustomReports.Clear();
            config.Update();
        }

        protected override void EndProcessing()
        {
            WriteObject("Done.");
        }

    } // ClASS
}
