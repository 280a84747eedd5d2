/*
 * Command that changes one retention period on the statistics clearing timer job and saves the
 * job. Both -group and -days are required; the group name is matched without regard to case
 * against the lowercase constants below, and it selects which job field receives the day count.
 */
using MAPILab.SharePoint.Statistics.Preprocessing;
using Microsoft.SharePoint.Administration;
using System;

namespace HarePoint.Analytics.Utility.Commands
{
	[Command("set-data-keep-days", "Set periods for keeping data in Statistics DataBase")]
	public class SetDataKeepDays : CommandBase
	{
		const string visitsMain = "visitsmain";
		const string docsListsMain = "docslistsmain";
		const string searchMain = "searchmain";
		const string visitsReports = "visitsreports";
		const string docsReports = "docsreports";
		const string listsReports = "listsreports";
		const string searchesReports = "searchesreports";
		const string performanceReports = "performancereports";

		[CommandParameter("-group")]
		public string Group { get; set; }

		/// <summary>
		/// A negative value cannot be passed, because an argument that starts with a dash is read
		/// as a missing value.
		/// </summary>
		[CommandParameter("-days")]
		public int Days { get; set; }

		protected override void BeginProcessing()
		{
			WriteObject(string.Format("Setting {0} group data storing period to {1} days...", Group, Days));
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

			// For "-group VisitsMain -days 30", the group lowercases to visitsmain and
			// visitsMainDays is set to 30.
			switch (Group.ToLower())
			{
				case visitsMain:
					clearJob.visitsMainDays = Days;
					break;
				case docsListsMain:
					clearJob.docsListsMainDays = Days;
					break;
				case searchMain:
					clearJob.searchesMainDays = Days;
					break;
				case visitsReports:
					clearJob.visitstReportsDays = Days;
					break;
				case docsReports:
					clearJob.docsReportsDays = Days;
					break;
				case listsReports:
					clearJob.listsReportsDays = Days;
					break;
				case searchesReports:
					clearJob.searchesReportsDays = Days;
					break;
				case performanceReports:
					clearJob.performanceReportsDays = Days;
					break;
				// An unknown group only prints a message; Update below still runs and saves the
				// job unchanged.
				default:
					WriteObject("Unknown data group - " + Group + ".");
					break;
			}

			// Update writes the job, with its changed field, back to the configuration store.
			clearJob.Update();
		}

		protected override void EndProcessing()
		{
			WriteObject("Done.");
		}
	}
}
