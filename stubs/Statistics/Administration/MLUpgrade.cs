// Stand-in for the analytics add-on's upgrade steps: each brings its part of the farm or databases to the add-on's current state.
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using MAPILab.SharePoint.Statistics.Common;
using MAPILab.SharePoint.Statistics.WebConfigModifications;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace MAPILab.SharePoint.Statistics.Administration.Upgrade
{
    /// <summary>Creates the add-on's timer jobs the farm lacks.</summary>
    public class MLUpgradeJobs
    {
        public void Execute()
        {
            SPTimerService service = SPFarm.Local.TimerService;
            foreach (Type type in typeof(MLConfig).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(SPJobDefinition))))
            {
                var name = (string)type.GetField("jobName", BindingFlags.Public | BindingFlags.Static).GetValue(null);
                if (!service.JobDefinitions.Any(j => j.GetType() == type && string.Equals(j.Name, name, StringComparison.OrdinalIgnoreCase)))
                {
                    ((SPJobDefinition)Activator.CreateInstance(type, service)).Update();
                }
            }
            // The reports assembly's job is deployed by its own deploy class, which also leaves an existing job alone.
            Type exportScheduler = Type.GetType("MAPILab.SharePoint.Statistics.Reports.Export.MLExportSchedulerDeploy, MAPILab.SfenmeBex.Statistics.Reports", true);
            exportScheduler.GetMethod("Deploy").Invoke(null, null);
        }
    }

    /// <summary>Installs the add-on's feature definitions the farm lacks and activates its farm and Central Administration features.</summary>
    public class MLUpgradeFeatures
    {
        public void Execute()
        {
            SPFarm farm = SPFarm.Local;
            foreach (string name in MLFeaturesIDs.Names)
            {
                if (!farm.FeatureDefinitions.Any(d => d.DisplayName == name))
                {
                    farm.FeatureDefinitions.Add(Path.Combine(name, "feature.xml"), MLFeaturesIDs.Solution, true);
                }
            }
            foreach (SPWebService service in new[] { SPWebService.ContentService, SPWebService.AdministrationService })
            {
                if (service.Features[MLFeaturesIDs.Farm] == null)
                {
                    service.Features.Add(MLFeaturesIDs.Farm);
                }
            }
            using (SPSite site = ((SPWebApplication)SPAdministrationWebApplication.Local).Sites[0])
            {
                if (site.Features[MLFeaturesIDs.CentralAdministration] == null)
                {
                    site.Features.Add(MLFeaturesIDs.CentralAdministration);
                }
            }
        }
    }

    /// <summary>Adds the add-on's web.config modifications the web services lack and applies them.</summary>
    public class MLUpgradeWebConfigModifications
    {
        public void Execute()
        {
            foreach (SPWebService service in new[] { SPWebService.AdministrationService, SPWebService.ContentService })
            {
                int count = service.WebConfigModifications.Count;
                MLHttpModuleConfig.Deploy(service.WebConfigModifications);
                MLASPxHttpHandlerModuleModificator.Deploy(service.WebConfigModifications);
                MLCompilationAssembliesModificator.Deploy(service.WebConfigModifications);
                MLSessionStateModificator.Deploy(service.WebConfigModifications);
                MLSafeControlsModificator.Deploy(service.WebConfigModifications);
                MLCustomizableDashboardModificator.Deploy(service.WebConfigModifications);
                MLFontsModificator.Deploy(service.WebConfigModifications);
                if (service.WebConfigModifications.Count != count)
                {
                    service.Update();
                    service.ApplyWebConfigModifications();
                }
            }
        }
    }

    /// <summary>Creates the configuration object when the farm has none and adds the report security data types it lacks.</summary>
    public class MLUpgradeConfig
    {
        public void Execute()
        {
            MLConfig config = MLConfig.Local;
            if (config == null)
            {
                new MLConfig(SPFarm.Local).Update();
            }
            else if (config.Policies.reportSecurityDataTypeCollection == null)
            {
                config.Policies.reportSecurityDataTypeCollection = new Policy.MLReportSecurityDataTypeCollection();
                config.Update();
            }
            else if (config.Policies.reportSecurityDataTypeCollection.AddMissing())
            {
                config.Update();
            }
        }
    }

    /// <summary>Runs, on the configured statistics and queue databases, the scripts newer than the version each records.</summary>
    public class MLUpgradeDatabase
    {
        public void Execute()
        {
            MLConfig config = MLConfig.Local;
            Upgrade(config.StatDatabase, MLStatDatabase.ScriptPrefix);
            Upgrade(config.QueueDatabase, MLQueueDatabase.ScriptPrefix);
        }

        private static void Upgrade(MLDatabase database, string prefix)
        {
            if (database == null)
            {
                return;
            }
            using (var connection = new SqlConnection(database.DatabaseConnectionString))
            {
                connection.Open();
                MLSqlScripts.Upgrade(connection, prefix);
            }
        }
    }

    /// <summary>Creates the add-on's database roles with the roles script.</summary>
    public class MLUpgradeRoles
    {
        public void Execute(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                MLSqlScripts.Run(connection, Path.Combine(MLSqlScripts.Folder, "Roles.sql"));
            }
        }
    }
}
