/*
 * Command that lists the retention settings stored on the statistics clearing timer job, one line
 * for each public instance field, read by reflection.
 */
using MAPILab.SharePoint.Statistics.Preprocessing;
using Microsoft.SharePoint.Administration;
using System;
using System.Reflection;

namespace HarePoint.Analytics.Utility.Commands
{
	[Command("get-data-keep-days", "Show parameters for controling periods for storing data in Statistics DataBase")]
	public class GetDataKeepDays : CommandBase
	{
		protected override void BeginProcessing()
		{
			WriteObject("HarePoint Analytic's data keep days:");
		}

		protected override void ProcessRecord()
		{
			var farm = SPFarm.Local;
			if (farm == null)
			{
				WriteError(new Exception("Can not access to SharePoint object model"));
				return;
			}

			var clearJob = farm.TimerService.GetChild<MLClearStatisticsJob>(MLClearStatisticsJob.jobName);
			var clearJobFields = clearJob.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);

			foreach (var field in clearJobFields)
			{
				var value = field.GetValue(clearJob);
				// Unboxing with (int) requires every public instance field of the job type to hold
				// an int; a field of any other type throws InvalidCastException.
				WriteObject(new KeepDaysDisplay(field.Name, (int)value));
			}
		}

		protected override void EndProcessing()
		{
			WriteObject("Done.");
		}
	}
}
