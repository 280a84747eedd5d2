// Stand-in for the analytics add-on's scheduled report export: its timer job and the class that deploys and retracts it.
using System;
using Microsoft.SharePoint.Administration;

namespace MAPILab.SharePoint.Statistics.Reports.Export
{
    /// <summary>Sends the reports users subscribed to; the stand-in keeps no subscriptions, so a run has nothing to send.</summary>
    public class MLExportSchedulerJob : SPJobDefinition
    {
        public const string jobName = "MLSTExportScheduler";

        public MLExportSchedulerJob()
        {
        }

        public MLExportSchedulerJob(SPService service) : this(jobName, service, null, SPJobLockType.Job)
        {
        }

        public MLExportSchedulerJob(string name, SPService service, SPServer server, SPJobLockType lockType)
            : base(string.IsNullOrEmpty(name) ? jobName : name, service, server, lockType)
        {
            Title = "Reports export scheduler";
            Schedule = new SPHourlySchedule { BeginMinute = 15 };
        }

        public MLExportSchedulerJob(SPService service, SPServer server) : this(jobName, service, server, SPJobLockType.Job)
        {
        }

        public override void Execute(Guid targetInstanceId)
        {
        }
    }

    public static class MLExportSchedulerDeploy
    {
        /// <summary>Creates the export scheduler job under the timer service unless it is there.</summary>
        public static void Deploy()
        {
            SPTimerService service = SPFarm.Local.TimerService;
            if (service.GetChild<MLExportSchedulerJob>(MLExportSchedulerJob.jobName) == null)
            {
                new MLExportSchedulerJob(service).Update();
            }
        }

        public static void Retract()
        {
            SPFarm.Local.TimerService.GetChild<MLExportSchedulerJob>(MLExportSchedulerJob.jobName)?.Delete();
        }
    }
}
