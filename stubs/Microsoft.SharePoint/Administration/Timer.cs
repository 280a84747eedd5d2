// Stand-in for the SharePoint timer service: job definitions, schedules, history and running jobs (kept in farm.xml).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.SharePoint.Administration
{
    /// <summary>
    /// SharePoint's SPJobLockType also has ContentDatabase, which runs a job once per content
    /// database; this stub lacks it.
    /// </summary>
    public enum SPJobLockType { None, Job }

    public enum SPRunningJobStatus { Failed, Succeeded }

    public class SPTimerService : SPService
    {
        [Persisted]
        private List<SPRunningJob> m_RunningJobs = new List<SPRunningJob>();

        protected SPTimerService()
        {
        }

        public SPRunningJobCollection RunningJobs => new SPRunningJobCollection(Running);

        internal List<SPRunningJob> Running => m_RunningJobs ?? (m_RunningJobs = new List<SPRunningJob>());

        public SPJobDefinitionCollection JobDefinitions => new SPJobDefinitionCollection(this);
    }

    public class SPJobDefinitionCollection : SPPersistedObjectCollection<SPJobDefinition>
    {
        internal SPJobDefinitionCollection(SPService service) : base(() => service.store?.Children<SPJobDefinition>(service))
        {
        }
    }

    public class SPRunningJobCollection : IEnumerable<SPRunningJob>
    {
        private readonly List<SPRunningJob> jobs;

        internal SPRunningJobCollection(List<SPRunningJob> jobs)
        {
            this.jobs = jobs;
        }

        public IEnumerator<SPRunningJob> GetEnumerator()
        {
            lock (jobs)
            {
                return jobs.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SPRunningJob
    {
        [Persisted]
        private Guid m_JobDefinitionId;
        [Persisted]
        private string m_ServerName;
        [Persisted]
        private DateTime m_StartTime;

        private SPRunningJob()
        {
        }

        internal SPRunningJob(Guid jobId, string server, DateTime start)
        {
            m_JobDefinitionId = jobId;
            m_ServerName = server;
            m_StartTime = start;
        }

        public Guid JobDefinitionId => m_JobDefinitionId;

        public string ServerName => m_ServerName;

        public DateTime StartTime => m_StartTime;
    }

    public class SPJobHistory
    {
        [Persisted]
        private DateTime m_StartTime;
        [Persisted]
        private DateTime m_EndTime;
        [Persisted]
        private string m_ServerName;
        [Persisted]
        private string m_WebApplicationName;
        [Persisted]
        private SPRunningJobStatus m_Status;
        [Persisted]
        private string m_ErrorMessage;

        private SPJobHistory()
        {
        }

        internal SPJobHistory(DateTime start, DateTime end, string server, string webApp, SPRunningJobStatus status, string error)
        {
            m_StartTime = start;
            m_EndTime = end;
            m_ServerName = server;
            m_WebApplicationName = webApp;
            m_Status = status;
            m_ErrorMessage = error;
        }

        public DateTime StartTime => m_StartTime;

        public DateTime EndTime => m_EndTime;

        public string ServerName => m_ServerName;

        public string WebApplicationName => m_WebApplicationName;

        public SPRunningJobStatus Status => m_Status;

        public string ErrorMessage => m_ErrorMessage;
    }

    /// <summary>A timer job: a child of its service. Subclasses add [Persisted] fields.</summary>
    public class SPJobDefinition : SPPersistedObject
    {
        [Persisted]
        private SPServer m_Server;
        [Persisted]
        private string m_Title = string.Empty;
        [Persisted]
        private bool m_IsDisabled;
        [Persisted]
        private SPJobLockType m_LockType;
        [Persisted]
        private SPSchedule m_Schedule;
        [Persisted]
        private DateTime m_LastRunTime;
        [Persisted]
        private List<SPJobHistory> m_HistoryEntries = new List<SPJobHistory>();

        public SPJobDefinition()
        {
        }

        public SPJobDefinition(string name, SPService service, SPServer server, SPJobLockType lockType) : base(name, service)
        {
            m_Server = server;
            m_LockType = lockType;
        }

        public string Title { get => m_Title; set => m_Title = value; }

        public override string DisplayName => string.IsNullOrEmpty(m_Title) ? Name : m_Title;

        public string TypeName => GetType().FullName;

        public bool IsDisabled { get => m_IsDisabled; set => m_IsDisabled = value; }

        public SPServer Server => m_Server;

        public SPService Service => Parent as SPService;

        public SPJobLockType LockType => m_LockType;

        public SPSchedule Schedule { get => m_Schedule; set => m_Schedule = value; }

        public DateTime LastRunTime => m_LastRunTime;

        public IEnumerable<SPJobHistory> HistoryEntries => m_HistoryEntries.ToList();

        public virtual void Execute(Guid targetInstanceId)
        {
        }

        /// <summary>Runs Execute here and now, then records the run (history, LastRunTime) in farm.xml.</summary>
        public void RunNow()
        {
            // In SharePoint, RunNow only asks the timer service to run the job soon. This stub
            // runs Execute synchronously in the calling process, turns any exception into a Failed
            // history entry instead of letting it escape, and then saves the object.
            var server = m_Server ?? Farm?.Servers.FirstOrDefault(s => s.Role != SPServerRole.Invalid);
            var serverName = server?.Name ?? Environment.MachineName;
            var list = (Service as SPTimerService)?.Running ?? new List<SPRunningJob>();
            var start = DateTime.UtcNow;
            var entry = new SPRunningJob(Id, serverName, start);
            var status = SPRunningJobStatus.Succeeded;
            string error = null;
            lock (list)
            {
                list.Add(entry);
            }
            try
            {
                Execute(Guid.Empty);
            }
            catch (Exception ex)
            {
                status = SPRunningJobStatus.Failed;
                error = ex.Message;
            }
            finally
            {
                lock (list)
                {
                    list.Remove(entry);
                }
            }
            m_HistoryEntries.Add(new SPJobHistory(start, DateTime.UtcNow, serverName, string.Empty, status, error));
            m_LastRunTime = start.ToLocalTime();
            Update();
        }
    }

    public abstract class SPSchedule
    {
        public abstract string Description { get; }
    }

    public class SPOneTimeSchedule : SPSchedule
    {
        [Persisted]
        private DateTime m_Time;

        private SPOneTimeSchedule()
        {
        }

        public SPOneTimeSchedule(DateTime time)
        {
            m_Time = time;
        }

        public override string Description => "One time at " + m_Time.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// In SharePoint, the minute, hourly and daily schedules also carry end bounds, and the minute
    /// schedule also has a begin second; these stubs keep only the fields shown.
    /// </summary>
    public class SPMinuteSchedule : SPSchedule
    {
        [Persisted]
        public int Interval = 1;

        public override string Description => string.Format("Every {0} minute(s)", Interval);
    }

    public class SPHourlySchedule : SPSchedule
    {
        [Persisted]
        public int BeginMinute;

        public override string Description => string.Format("Hourly at minute {0}", BeginMinute);
    }

    public class SPDailySchedule : SPSchedule
    {
        [Persisted]
        public int BeginHour;
        [Persisted]
        public int BeginMinute;

        public override string Description => string.Format("Daily at {0:00}:{1:00}", BeginHour, BeginMinute);
    }
}
