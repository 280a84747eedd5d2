/*
 * Timer job that deploys application resources when it runs, passing its persisted Custom flag to
 * the deployment call.
 */
using System;
using Microsoft.SharePoint;
using MAPILab.SharePoint.Statistics.Utils;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

namespace HarePoint.Analytics.Utility.Commands
{
	class MLCopyAppBinContentJobDefinition : SPJobDefinition
	{
		private const string title = "HarePoint Analytics for SharePoint - CopyAppBinContent";
		[PersistedAttribute]
		public bool Custom;

		/// <summary>
		/// SharePoint needs a parameterless constructor to rebuild persisted objects.
		/// </summary>
		public MLCopyAppBinContentJobDefinition() { }

		public MLCopyAppBinContentJobDefinition(string jobName, SPTimerService service)
			: base(jobName, service, null, SPJobLockType.None)
		{
			this.Title = title;
			this.Custom = true;
			// A one-time schedule set to the current time queues the job to run as soon as the
			// timer service picks it up.
			this.Schedule = new SPOneTimeSchedule(DateTime.Now);
		}

		public override void Execute(Guid targetInstanceId)
		{
			using (new SPMonitoredScope("MLST: Running resource deployment..."))
			{
				MLStatisticsUtils.DeployResources(Custom);
			}
		}
	}
}
