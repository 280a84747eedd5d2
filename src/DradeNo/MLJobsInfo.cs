/*
 * Reads and changes the farm's timer job definitions for a fixed set of job types, and turns their
 * state and run history into DataTables and text. MLAdditionalXmlHelper.GetAllMLJobs supplies a
 * dictionary of job type names to display names. GetMLJobDefinition uses reflection to resolve
 * each type and look up its deployed instance on the farm timer service. The table builders
 * combine those instances with the running-jobs list and each job's history, and add a row for
 * every listed type that has no deployed instance. The mutating methods move a job to another
 * server, toggle it, or rebuild it by deleting it and saving a new instance of the same type.
 */
namespace DradeNo
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using Microsoft.SharePoint.Administration;

    internal static class MLJobsInfo
    {
        /// <summary>
        /// When true, GetJobHistories yields nothing, so every history-based column shows its N/A
        /// defaults; nothing in this class assigns it, so it stays false.
        /// </summary>
        private static bool disableHistory = false;
        /// <summary>
        /// When true, GetRunningJobs returns null and every job is reported as not running; like
        /// disableHistory, it starts false.
        /// </summary>
        private static bool disableRunningJobs = false;

        /// <summary>
        /// Returns all history of Job
        /// </summary>
        private static IEnumerable<SPJobHistory> GetJobHistories(SPJobDefinition jobDefinition)
        {
#pragma warning disable 162
            if (!disableHistory)
            {
                return jobDefinition.HistoryEntries;
            }
#pragma warning restore 162

            return Enumerable.Empty<SPJobHistory>();
        }

        /// <summary>
        /// Returns all current running Jobs
        /// </summary>
        private static SPRunningJobCollection GetRunningJobs()
        {
#pragma warning disable 162
            if (!disableRunningJobs)
            {
                return SPFarm.Local.TimerService.RunningJobs;
            }
#pragma warning restore 162

            return null;
        }

        /// <summary>
        /// Returns servers of the timer instances that are not online
        /// </summary>
        public static List<string> GetDisabledTimerInstances()
        {
            // Collects the server name of each timer service instance whose status is anything
            // other than Online, in the order the farm enumerates them.
            var result = new List<string>();

            foreach (SPTimerServiceInstance instance in SPFarm.Local.TimerService.Instances)
            {
                if (instance.Status != SPObjectStatus.Online)
                {
                    result.Add(instance.Server.Name);
                }
            }

            return result;
        }

        /// <summary>
        /// Moves a job to another server by writing SPJobDefinition's private m_Server field
        /// through reflection, then Update persists the change; with isAny set, serverName is
        /// ignored and a null server is stored, which GetJobsInfoDataTableFull shows as
        /// CommonStrings.Any.
        /// </summary>
        public static void SetServerForJob(SPJobDefinition job, string serverName, bool isAny = false)
        {
            var serverField = typeof(SPJobDefinition).GetField("m_Server", BindingFlags.Instance | BindingFlags.NonPublic);

            SPServer server = null;
            if (!isAny)
            {
                server = SPFarm.Local.Servers[serverName];
            }

            serverField.SetValue(job, server);
            job.Update();
        }

        /// <summary>
        /// Moves a job by building a replacement of the same runtime type instead of writing the
        /// private field: with a server it uses the type's two-parameter constructor, and with
        /// isAny it uses InstantiateJob with a null server and the old job's name and lock type.
        /// </summary>
        public static void SetServerForJobByConstructor(SPJobDefinition job, string serverName, bool isAny = false)
        {
            SPServer server = null;
            if (!isAny)
            {
                server = SPFarm.Local.Servers[serverName];
            }

            var service = job.Service;

            SPJobDefinition newJob = null;
            if (!isAny)
            {
                newJob = InstantiateJobWithServer(job.GetType(), service, server);
            }
            else
            {
                newJob = InstantiateJob(job.GetType(), job.Name, service, server, job.LockType);
            }

            // If the type has no public two-parameter constructor, newJob stays null, and the old
            // job is neither deleted nor changed.
            if (newJob != null)
            {
                // CopySettings leaves the server alone, so the server passed to the constructor
                // remains the one in effect; settings are copied before the old job is deleted and
                // the new one saved.
                CopySettings(job, newJob);
                job.Delete();
                newJob.Update();
            }
        }

        /// <summary>
        /// Returns actual list of Harepoint's Jobs that deployed in Farm
        /// </summary>
        public static List<SPJobDefinition> GetExistedMLJobsOld()
        {
            List<SPJobDefinition> result = new List<SPJobDefinition>();

            foreach (SPJobDefinition currentJobDefinition in SPFarm.Local.TimerService.JobDefinitions)
            {
                // Matches by substring on the job's type name, so any job type whose name contains
                // this vendor text is included, whether or not GetAllMLJobs lists it.
                if (currentJobDefinition.TypeName.Contains("MAPILab"))
                {
                    result.Add(currentJobDefinition);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns list of 'new' Jobs that are not deployed in Farm
        /// </summary>
        public static List<string> GetNotDeployedMLJobs()
        {
            // Keeps the display names of dictionary entries whose type resolves to no deployed
            // job; this includes types that GetMLJobDefinition cannot resolve at all.
            return MLAdditionalXmlHelper.GetAllMLJobs().Where(j => GetMLJobDefinition(j.Key) == null).Select(j => j.Value).ToList();
        }
        
        /// <summary>
        /// Returns all History's records about specified Job in one DataTable
        /// </summary>
        /// <param name="job">Harepoint Job's instance for that you need to get full History</param>
        public static DataTable GetJobHistory(SPJobDefinition job)
        {
            var result = new DataTable("History job");
            result.Columns.Add(CommonStrings.JobsTblJobName);
            result.Columns.Add(CommonStrings.JobsTblServer);
            result.Columns.Add(CommonStrings.JobsTblWebApplication);
            result.Columns.Add(CommonStrings.JobsTblStartTime, typeof(DateTime));
            result.Columns.Add(CommonStrings.JobsTblEndTime, typeof(DateTime));
            result.Columns.Add(CommonStrings.JobsTblStatus);
            result.Columns.Add(CommonStrings.JobsTblErrorMessage);

            // A null job still gets the full column layout, so callers can bind the empty table
            // without a special case.
            if (job == null)
                return result;

            var shortJobTitle = GetShortJobTitle(job.Title);
#pragma warning disable 162
            if (!disableHistory)
            {
                // Rows run newest first by start time, and both times are converted to local time
                // before they are stored in the DateTime columns.
                foreach (var jobHistoryEntry in GetJobHistories(job).OrderByDescending(x => x.StartTime))
                {
                    var newRow = result.NewRow();
                    newRow[CommonStrings.JobsTblJobName] = shortJobTitle;
                    newRow[CommonStrings.JobsTblServer] = jobHistoryEntry.ServerName;
                    newRow[CommonStrings.JobsTblWebApplication] = jobHistoryEntry.WebApplicationName;
                    newRow[CommonStrings.JobsTblStartTime] = jobHistoryEntry.StartTime.ToLocalTime();
                    newRow[CommonStrings.JobsTblEndTime] = jobHistoryEntry.EndTime.ToLocalTime();
                    newRow[CommonStrings.JobsTblStatus] = jobHistoryEntry.Status.ToString();
                    newRow[CommonStrings.JobsTblErrorMessage] = jobHistoryEntry.ErrorMessage;

                    result.Rows.Add(newRow);
                }
            }
#pragma warning restore 162
            return result;
        }
        
        /// <summary>
        /// Returns job's title without prefix 'HarePoint Analytics for SharePoint Job - '
        /// </summary>
        private static string GetShortJobTitle(string longTitle)
        {
            // The pattern matches one or more copies of a fixed product phrase, skips any
            // characters outside the A-z range (such as spaces and hyphens), and captures the rest
            // in "title", stopping at any '$'; a title without the phrase is returned unchanged.
            Regex reg = new Regex(@"(HarePoint Analytics for SharePoint)+[^A-z]*(?<title>[^$]*)");
            var match = reg.Match(longTitle);
            if (match.Success)
            {
                return match.Groups["title"].Value;
            }
            else
            {
                return longTitle;
            }
        }

        /// <summary>
        /// Returns empty DataTable with defined columns for Harepoint Jobs
        /// </summary>
        private static DataTable GetJobsEmptyDataTable()
        {
            // The collection initializer calls Columns.Add(string) for each name, so all 25
            // columns are string-typed; these names must match the ones GetJobsInfoDataTableFull
            // writes and GetJobsInfoDataTable removes.
            return new DataTable("JobsInformation")
            {
                Columns = { CommonStrings.JobsTblJobName,
                            CommonStrings.JobsTblStatus,
                            CommonStrings.JobsTblRunStatus,
                            CommonStrings.JobsTblRunServer,
                            CommonStrings.JobsTblRunTime,
                            CommonStrings.JobsTblRunDuration,
                            CommonStrings.JobsTblEnabled,
                            CommonStrings.JobsTblServer,
                            CommonStrings.JobsTblLastRunTime,
                            CommonStrings.JobsTblSchedule,
                            CommonStrings.JobsTblPreviousStatus1,
                            CommonStrings.JobsTblPreviousServer1,
                            CommonStrings.JobsTblPreviousTime1,
                            CommonStrings.JobsTblPreviousEndTime1,
                            CommonStrings.JobsTblPreviousDuration1,
                            CommonStrings.JobsTblPreviousStatus2,
                            CommonStrings.JobsTblPreviousServer2,
                            CommonStrings.JobsTblPreviousTime2,
                            CommonStrings.JobsTblPreviousEndTime2,
                            CommonStrings.JobsTblPreviousDuration2,
                            CommonStrings.JobsTblPreviousStatus3,
                            CommonStrings.JobsTblPreviousServer3,
                            CommonStrings.JobsTblPreviousTime3,
                            CommonStrings.JobsTblPreviousEndTime3,
                            CommonStrings.JobsTblPreviousDuration3
                          }
            };
        }

        /// <summary>
        /// Returns all information about Harepoint's Jobs
        /// </summary>
        public static DataTable GetJobsInfoDataTableFull()
        {
            DataTable result = GetJobsEmptyDataTable();

            // The same dictionary drives the lookup of deployed jobs and the choice of display
            // name for each row.
            var allMlJobs = MLAdditionalXmlHelper.GetAllMLJobs();
            var runningJobs = GetRunningJobs();
            var jobs = GetExistedMLJobs(allMlJobs);
            foreach (var currentJobDefinition in jobs)
            {
                bool isRunning = false;
                var runningServer = string.Empty;
                var runningStart = CommonStrings.NA;
                var runningDuration = CommonStrings.NA;
                // A null collection, meaning running-job lookup is off, leaves every job with the
                // not-running defaults set above.
                if (runningJobs != null)
                {
                    foreach (SPRunningJob job in runningJobs)
                    {
                        // The loop does not stop at the first match, so if several running entries
                        // refer to the same job definition, the last one enumerated fills the
                        // columns.
                        if (job.JobDefinitionId == currentJobDefinition.Id)
                        {
                            isRunning = true;
                            runningServer = job.ServerName;
                            runningStart = job.StartTime.ToLocalTime().ToString();
                            var elapsed = new TimeSpan(DateTime.Now.ToLocalTime().Ticks - job.StartTime.ToLocalTime().Ticks);
                            // Hours come from TotalHours and are not zero-padded, so a job started
                            // 26 hours, 5 minutes and 3 seconds ago shows "26:5:3".
                            runningDuration = string.Format("{0}:{1}:{2}", (int)elapsed.TotalHours, elapsed.Minutes, elapsed.Seconds);
                        }
                    }
                }

                var newRow = result.NewRow();
                string newJobName;
                // Uses the registered display name when the definition's TypeName is a dictionary
                // key; otherwise it shortens the Title, or the DisplayName when Title is empty.
                if (!allMlJobs.ContainsKey(currentJobDefinition.TypeName))
                {
                    if (currentJobDefinition.Title == string.Empty)
                    {
                        newJobName = GetShortJobTitle(currentJobDefinition.DisplayName);
                    }
                    else
                    {
                        newJobName = GetShortJobTitle(currentJobDefinition.Title);
                    }
                }
                else
                {
                    newJobName = allMlJobs[currentJobDefinition.TypeName];
                }

                newRow[CommonStrings.JobsTblJobName] = newJobName;
                newRow[CommonStrings.JobsTblRunStatus] = isRunning.ToString();
                newRow[CommonStrings.JobsTblRunServer] = runningServer;
                newRow[CommonStrings.JobsTblRunTime] = runningStart;
                newRow[CommonStrings.JobsTblRunDuration] = runningDuration;
                newRow[CommonStrings.JobsTblStatus] = currentJobDefinition.Status.ToString("G");
                newRow[CommonStrings.JobsTblEnabled] = currentJobDefinition.IsDisabled ? CommonStrings.Disabled : CommonStrings.Enabled;
                newRow[CommonStrings.JobsTblServer] = currentJobDefinition.Server != null ? currentJobDefinition.Server.Name : CommonStrings.Any;
                // DateTime.MinValue means the job has no recorded last run, so N/A is shown
                // instead of a bogus date.
                newRow[CommonStrings.JobsTblLastRunTime] = currentJobDefinition.LastRunTime != DateTime.MinValue ? currentJobDefinition.LastRunTime.ToString() : CommonStrings.NA;
                newRow[CommonStrings.JobsTblSchedule] = currentJobDefinition.Schedule.Description;

                // Index 0 is the most recent history entry by end time, and 1 and 2 are the two
                // before it; missing entries come back with MinValue times, which turn into N/A
                // here.
                var jobStatus = GetPreviousStatus(currentJobDefinition, 0);
                newRow[CommonStrings.JobsTblPreviousStatus1] = jobStatus.Status;
                newRow[CommonStrings.JobsTblPreviousTime1] = jobStatus.StartTime != DateTime.MinValue ? jobStatus.StartTime.ToLocalTime().ToString() : CommonStrings.NA;
                newRow[CommonStrings.JobsTblPreviousEndTime1] = jobStatus.EndTime != DateTime.MinValue ? jobStatus.EndTime.ToLocalTime().ToString() : CommonStrings.NA;
                newRow[CommonStrings.JobsTblPreviousDuration1] = jobStatus.Duration;
                newRow[CommonStrings.JobsTblPreviousServer1] = jobStatus.Server;

                jobStatus = GetPreviousStatus(currentJobDefinition, 1);
                newRow[CommonStrings.JobsTblPreviousStatus2] = jobStatus.Status;
                newRow[CommonStrings.JobsTblPreviousTime2] = jobStatus.StartTime != DateTime.MinValue ? jobStatus.StartTime.ToLocalTime().ToString() : CommonStrings.NA;
                newRow[CommonStrings.JobsTblPreviousEndTime2] = jobStatus.EndTime != DateTime.MinValue ? jobStatus.EndTime.ToLocalTime().ToString() : CommonStrings.NA;
                newRow[CommonStrings.JobsTblPreviousDuration2] = jobStatus.Duration;
                newRow[CommonStrings.JobsTblPreviousServer2] = jobStatus.Server;

                jobStatus = GetPreviousStatus(currentJobDefinition, 2);
                newRow[CommonStrings.JobsTblPreviousStatus3] = jobStatus.Status;
                newRow[CommonStrings.JobsTblPreviousTime3] = jobStatus.StartTime != DateTime.MinValue ? jobStatus.StartTime.ToLocalTime().ToString() : CommonStrings.NA;
                newRow[CommonStrings.JobsTblPreviousEndTime3] = jobStatus.EndTime != DateTime.MinValue ? jobStatus.EndTime.ToLocalTime().ToString() : CommonStrings.NA;
                newRow[CommonStrings.JobsTblPreviousDuration3] = jobStatus.Duration;
                newRow[CommonStrings.JobsTblPreviousServer3] = jobStatus.Server;

                result.Rows.Add(newRow);
            }

            // Not-deployed rows set only the name and status, and all their other columns stay
            // DBNull.
            var notDeployedJobs = GetNotDeployedMLJobs();
            foreach (var jobName in notDeployedJobs)
            {
                var newRow = result.NewRow();
                newRow[CommonStrings.JobsTblJobName] = jobName;
                newRow[CommonStrings.JobsTblStatus] = CommonStrings.JobsNotDeployed;
                result.Rows.Add(newRow);
            }

            return result;
        }

        /// <summary>
        /// Returns short Data table with information about Harepoint Jobs
        /// Without displaying status, server, start and end time of the last three runs
        /// </summary>
        public static DataTable GetJobsInfoDataTable()
        {
            // Builds the full table and drops the 15 previous-run columns, which leaves the 10
            // current-state columns.
            DataTable result = GetJobsInfoDataTableFull();

            result.Columns.Remove(CommonStrings.JobsTblPreviousStatus1);
            result.Columns.Remove(CommonStrings.JobsTblPreviousStatus2);
            result.Columns.Remove(CommonStrings.JobsTblPreviousTime1);
            result.Columns.Remove(CommonStrings.JobsTblPreviousTime2);
            result.Columns.Remove(CommonStrings.JobsTblPreviousTime3);
            result.Columns.Remove(CommonStrings.JobsTblPreviousStatus3);
            result.Columns.Remove(CommonStrings.JobsTblPreviousDuration1);
            result.Columns.Remove(CommonStrings.JobsTblPreviousDuration2);
            result.Columns.Remove(CommonStrings.JobsTblPreviousDuration3);
            result.Columns.Remove(CommonStrings.JobsTblPreviousEndTime1);
            result.Columns.Remove(CommonStrings.JobsTblPreviousEndTime2);
            result.Columns.Remove(CommonStrings.JobsTblPreviousEndTime3);
            result.Columns.Remove(CommonStrings.JobsTblPreviousServer1);
            result.Columns.Remove(CommonStrings.JobsTblPreviousServer2);
            result.Columns.Remove(CommonStrings.JobsTblPreviousServer3);

            return result;
        }

        /// <summary>
        /// Finds a deployed job by display name, ignoring case and surrounding whitespace, and
        /// returns null when no listed type has that name or the type has no deployed instance.
        /// </summary>
        public static SPJobDefinition GetJobDefByTitle(string title)
        {
            var jobs = MLAdditionalXmlHelper.GetAllMLJobs();
            var typeName = jobs.Where(j => j.Value.ToLower().Trim() == title.ToLower().Trim()).Select(j => j.Key).FirstOrDefault();
            if (!string.IsNullOrEmpty(typeName))
            {
                return GetMLJobDefinition(typeName);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// isEnable is the desired enabled state, so a change is needed only when IsDisabled equals
        /// it. For example, isEnable true with IsDisabled true flips IsDisabled to false and saves,
        /// while isEnable true with IsDisabled false does nothing.
        /// </summary>
        public static void EnableJob(SPJobDefinition job, bool isEnable)
        {
            if (job == null)
            {
                return;
            }

            if (job.IsDisabled == isEnable)
            {
                job.IsDisabled = !job.IsDisabled;
                job.Update();
            }
        }

        /// <summary>
        /// Picks the first public constructor with exactly two parameters and passes (service,
        /// server) in that order; it returns null when there is none, and throws when the type
        /// could not be resolved.
        /// </summary>
        private static SPJobDefinition InstantiateJobWithServer(Type type, SPService service, SPServer server)
        {
            if (type == null)
            {
                throw new ApplicationException("Class not found");
            }

            var constructors = type.GetConstructors();

            SPJobDefinition result = null;
            ConstructorInfo constructor2 = null;
            foreach (var constructor in constructors)
            {
                if (constructor.GetParameters().Length == 2)
                {
                    constructor2 = constructor;
                    break;
                }
            }

            if (constructor2 != null)
            {
                result = (SPJobDefinition)constructor2.Invoke(new object[] { service, server });
            }

            return result;
        }

        /// <summary>
        /// Prefers a one-parameter constructor taking the service; otherwise it uses a
        /// four-parameter constructor taking name, service, server and lock type.
        /// </summary>
        private static SPJobDefinition InstantiateJob(Type type, string jobName, SPService service, SPServer server, SPJobLockType lockType)
        {
            if (type == null)
            {
                throw new ApplicationException("Class not found");
            }

            var constructors = type.GetConstructors();
            
            SPJobDefinition result = null;
            ConstructorInfo constructor = null;
            // The loop stops at the first one-parameter constructor but keeps overwriting on
            // four-parameter ones. For constructors ordered [4-param, 1-param], the 1-param one
            // wins; for [4-param A, 4-param B], B is used.
            foreach (var candidate in constructors)
            {
                if (candidate.GetParameters().Length == 1)
                {
                    constructor = candidate;
                    break;
                }
                else if (candidate.GetParameters().Length == 4)
                {
                    constructor = candidate;
                }
            }

            switch (constructor.GetParameters().Length)
            {
                case 1:
                    {
                        result = (SPJobDefinition)constructor.Invoke(new object[] { service });
                    }
                    break;
                case 4:
                    {
                        result = (SPJobDefinition)constructor.Invoke(new object[] { jobName, service, server, lockType });
                        break;
                    }

            }

            return result;
        }

        /// <summary>
        /// Rebuilds a job as a new unsaved instance of its runtime type. A shallow clone carries
        /// only what the constructor takes, while a full clone also copies public fields, declared
        /// writable properties, schedule, server and disabled flag.
        /// </summary>
        private static SPJobDefinition CloneJob(SPJobDefinition job, bool isFullClone)
        {
            Dictionary<FieldInfo, object> fields = null;
            Dictionary<PropertyInfo, object> properties = null;

            // Server and schedule are read before the new instance exists, because a one-parameter
            // constructor receives no server and the new job's schedule starts from whatever the
            // constructor sets.
            var server = job.Server;
            var schedule = job.Schedule;
            bool isDisabled = false;

            if (isFullClone)
            {
                properties = GetJobSpecificProperties(job);
                fields = GetJobSpecificFields(job);

                isDisabled = job.IsDisabled;
            }

            var result = InstantiateJob(job.GetType(), job.Name, job.Service, job.Server, job.LockType);

            if (isFullClone)
            {
                foreach (var field in fields)
                {
                    field.Key.SetValue(result, field.Value);
                }

                foreach (var prop in properties)
                {
                    prop.Key.SetValue(result, prop.Value, null);
                }

                result.Schedule = schedule;
                // Writes m_Server directly only when the constructor left a different server,
                // which covers the one-parameter constructor path.
                SetJobServer(result, server);

                result.IsDisabled = isDisabled;
            }

            return result;
        }

        /// <summary>
        /// Copies settings only between objects of the same runtime type, so the reflected
        /// FieldInfo and PropertyInfo apply to the target; for mismatched types it does nothing.
        /// </summary>
        private static void CopySettings(SPJobDefinition fromJob, SPJobDefinition toJob)
        {
            if (!fromJob.GetType().Equals(toJob.GetType()))
            {
                return;
            }

            var fields = GetJobSpecificFields(fromJob);
            var properties = GetJobSpecificProperties(fromJob);

            foreach (var field in fields)
            {
                field.Key.SetValue(toJob, field.Value);
            }

            foreach (var prop in properties)
            {
                prop.Key.SetValue(toJob, prop.Value, null);
            }

            toJob.Schedule = fromJob.Schedule;
            toJob.IsDisabled = fromJob.IsDisabled;
        }

        /// <summary>
        /// Rebuilds the named job. Export scheduler types are re-registered through their deploy
        /// class, and other types are cloned and replaced, or created fresh when no instance
        /// exists.
        /// </summary>
        public static void RecreateJob(string jobName, bool isFullCopy)
        {
            // The job is found by a case-insensitive, trimmed match, but typeName below needs an
            // exact display-name match, so a job can be found while typeName stays empty.
            var job = GetJobDefByTitle(jobName);
            var jobsNames = MLAdditionalXmlHelper.GetAllMLJobs();
            var typeName = "";
            foreach (var item in jobsNames.Keys)
            {
                if (jobsNames[item] == jobName)
                {
                    typeName = item;
                    break;
                }
            }

            if (typeName.IndexOf("MLExportScheduler") >= 0)
            {
                var instanceType = Assembly.Load(Configuration.MapilabStatisticsReportAssemblyName).GetType("MAPILab.SharePoint.Statistics.Reports.Export.MLExportSchedulerDeploy");

                // Retract runs only when an instance is already deployed, and Deploy always runs
                // afterwards, both through reflection with no arguments.
                if (job != null)
                {
                    instanceType.GetMethod("Retract").Invoke(instanceType, new Object[] { });
                }

                instanceType.GetMethod("Deploy").Invoke(instanceType, new Object[] { });
            }
            else
            {
                SPJobDefinition newJob = null;
                if (job != null)
                {
                    // The clone is built before the old job is deleted, because it reads the old
                    // job's server, schedule and other values.
                    newJob = CloneJob(job, isFullCopy);

                    job.Delete();
                    newJob.Update();
                }
                else if (!string.IsNullOrEmpty(typeName))
                {
                    // With no deployed instance, a fresh job is made from the statistics assembly
                    // with an empty name, the farm timer service, no server and a Job lock type;
                    // if typeName is empty as well, nothing is created.
                    newJob = InstantiateJob(Assembly.Load(Configuration.MapilabStatisticsAssemblyName).GetType(typeName), string.Empty, SPFarm.Local.TimerService, null, SPJobLockType.Job);

                    newJob.Update();
                }
            }
        }

        private static Dictionary<FieldInfo, object> GetJobSpecificFields(SPJobDefinition job)
        {
            var result = new Dictionary<FieldInfo, object>();

            // Without DeclaredOnly this also returns public instance fields inherited from base
            // classes, including SPJobDefinition's own.
            var fields = job.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (var field in fields)
            {
                var value = field.GetValue(job);
                result.Add(field, value);
            }

            return result;
        }

        private static Dictionary<PropertyInfo, object> GetJobSpecificProperties(SPJobDefinition job)
        {
            var result = new Dictionary<PropertyInfo, object>();

            // DeclaredOnly limits the copy to properties declared on the job's own runtime type,
            // so base SPJobDefinition properties are not copied; Schedule and IsDisabled are
            // handled separately by the callers.
            var props = job.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            foreach (var prop in props)
            {
                if (prop.CanWrite)
                {
                    var value = prop.GetValue(job, null);
                    result.Add(prop, value);
                }
            }

            return result;
        }

        private static void SetJobServer(SPJobDefinition job, SPServer server)
        {
            // The comparison is by reference, so a different SPServer object for the same server
            // still causes a write.
            if (job.Server != server)
            {
                var serverField = typeof(SPJobDefinition).GetField("m_Server", BindingFlags.Instance | BindingFlags.NonPublic);
                serverField.SetValue(job, server);
            }
        }

        public static string ReportJobsInfo()
        {
            var result = new System.Text.StringBuilder();

            result.AppendFormat("{0}:{1}", "Information about Harepoint's jobs", Environment.NewLine);
            // The report is a heading line followed by the full table, previous-run columns
            // included, formatted as text.
            result.Append(Helper.DataTableToFormattedString(GetJobsInfoDataTableFull()));

            return result.ToString();
        }

        /// <summary>
        /// Returns Status of the job's History entry at 'index' (newest first by end time)
        /// </summary>
        private static JobsStatus GetPreviousStatus(SPJobDefinition job, int index)
        {
            // History is fetched and sorted again on each call, so building one row enumerates the
            // job's history three times.
            var jobHistory = GetJobHistories(job).OrderByDescending(x => x.EndTime);
            var currentIndex = 0;

            SPJobHistory currentHistory = null;
            foreach (var jh in jobHistory)
            {
                if (index == currentIndex)
                {
                    currentHistory = jh;
                    break;
                }

                currentIndex++;
            }

            var result = new JobsStatus
            {
                Status = "N/A",
                StartTime = DateTime.MinValue,
                EndTime = DateTime.MinValue,
                Server = "N/A"
            };

            // With fewer than index + 1 entries, the N/A defaults are returned; for example, a job
            // with two history entries gets the defaults for index 2.
            if (currentHistory == null)
            {
                return result;
            }

            result.Status = currentHistory.Status.ToString();
            result.StartTime = currentHistory.StartTime;
            result.EndTime = currentHistory.EndTime;
            result.Server = currentHistory.ServerName;
            return result;
        }

        /// <summary>
        /// Returns Harepoint's Jobs that are deployed in Farm as instances of SPJobDefinition
        /// </summary>
        /// <param name="jobsNames">Qualified names of Jobs' classes as keys of Dictionary 
        /// and display names of the Jobs as values</param>
        public static List<SPJobDefinition> GetExistedMLJobs(Dictionary<string, string> jobsNames)
        {
            List<SPJobDefinition> result = new List<SPJobDefinition>();

            // Output order follows the dictionary's key order, and types without a deployed
            // instance are skipped.
            foreach (var currentJobName in jobsNames.Keys)
            {
                SPJobDefinition jobDefinition = GetMLJobDefinition(currentJobName);
                if (jobDefinition != null)
                {
                    result.Add(jobDefinition);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns instance of SPJobDefinition for specified class name
        /// </summary>
        /// <param name="typeName">Qualified name of Job's class</param>
        private static SPJobDefinition GetMLJobDefinition(string typeName)
        {
            // Both assemblies are loaded on each call, because a job type can live in either one.
            var statAssembly = Assembly.Load(Configuration.MapilabStatisticsAssemblyName);
            var statRepAssembly = Assembly.Load(Configuration.MapilabStatisticsReportAssemblyName);

            // Finds the generic GetChild<T>(string) overload on the timer service's runtime type,
            // so that it can be closed over a job type known only at run time.
            var methodInfo = SPFarm.Local.TimerService.GetType().GetMethods().Where(m => m.Name == "GetChild" &&
                                                                                         m.IsGenericMethod &&
                                                                                         m.GetParameters().Length == 1 &&
                                                                                         m.GetParameters().All(p => p.ParameterType == typeof(string)))
                                                                                         .FirstOrDefault();

            if (methodInfo == null)
            {
                return null;
            }

            // The statistics assembly is searched first, and the report assembly is tried only
            // when that lookup returns null.
            var type = statAssembly.GetType(typeName) ?? statRepAssembly.GetType(typeName);
            // The instance name comes from a static field named "jobname" in any letter case,
            // public or not; a type without such a string field yields null.
            var jobNameField = type?.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic).FirstOrDefault(f => f.Name.ToLower() == "jobname");
            var jobName = jobNameField?.GetValue(null) as string;

            if (jobName == null)
            {
                return null;
            }

            // Closes GetChild over the job type and calls it with the name; the result is null if
            // the returned object is not an SPJobDefinition.
            var child = methodInfo.MakeGenericMethod(new[] { type }).Invoke(SPFarm.Local.TimerService, new object[] { jobName }) as SPJobDefinition;

            return child;
        }
    }
}
