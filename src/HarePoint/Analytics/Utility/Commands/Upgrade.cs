/*
 * Runs the upgrade steps in a fixed order: timer jobs, features, web.config modifications,
 * configuration, and then databases. A progress line is printed before each step. No step is
 * wrapped in a try block, so an exception from one step stops all the steps after it.
 */
using System.Management.Automation;
using MAPILab.SharePoint.Statistics.Administration.Upgrade;
using MAPILab.SharePoint.Statistics.Administration;

namespace HarePoint.Analytics.Utility.Commands
{
    [Command("complete-upgrade", "Complete HarePoint Analytics upgrade.")]
    class Upgrade : CommandBase
    {
        protected override void BeginProcessing()
        {
            WriteObject("Upgrading HarePoint Analytics...");
        }

        protected override void ProcessRecord()
        {
            WriteObject("Upgrading Timer Jobs...");
            // Each step object is created, has Execute called once, and is then discarded.
            new MLUpgradeJobs().Execute();

            WriteObject("Upgrading Features...");
            new MLUpgradeFeatures().Execute();

            WriteObject("Upgrading Web.Config modifications...");
            new MLUpgradeWebConfigModifications().Execute();
            
            WriteObject("Upgrading configuration...");
            new MLUpgradeConfig().Execute();

            WriteObject("Upgrading databases...");
            new MLUpgradeDatabase().Execute();
        }

        protected override void EndProcessing()
        {
            WriteObject("Done.");
        }
    }
}
