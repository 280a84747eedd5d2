// Stand-in for the analytics add-on's timer jobs: data retention, queue processing and the site collections crawler.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MAPILab.SharePoint.Statistics.Administration;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace MAPILab.SharePoint.Statistics.Preprocessing
{
    /// <summary>Deletes statistics older than the retention period of each data group (0 keeps them for ever).</summary>
    public class MLClearStatisticsJob : SPJobDefinition
    {
        public const string jobName = "MLSTClearStatistics";

        [Persisted] public int visitsMainDays = 730;
        [Persisted] public int docsListsMainDays = 730;
        [Persisted] public int searchesMainDays = 365;
        [Persisted] public int visitstReportsDays = 1095;
        [Persisted] public int docsReportsDays = 1095;
        [Persisted] public int listsReportsDays = 1095;
        [Persisted] public int searchesReportsDays = 730;
        [Persisted] public int performanceReportsDays = 365;

        public MLClearStatisticsJob()
        {
        }

        public MLClearStatisticsJob(SPService service) : this(jobName, service, null, SPJobLockType.Job)
        {
        }

        public MLClearStatisticsJob(string name, SPService service, SPServer server, SPJobLockType lockType)
            : base(string.IsNullOrEmpty(name) ? jobName : name, service, server, lockType)
        {
            Title = "Clear statistics data";
            Schedule = new SPDailySchedule { BeginHour = 2 };
        }

        public MLClearStatisticsJob(SPService service, SPServer server) : this(jobName, service, server, SPJobLockType.Job)
        {
        }

        public override void Execute(Guid targetInstanceId)
        {
            var groups = new[]
            {
                new { Days = visitsMainDays, Sql = "DELETE FROM [dbo].[Hits] WHERE [Created] < @date AND ([Extension] IS NULL OR [Extension] = 'aspx')" },
                new { Days = docsListsMainDays, Sql = "DELETE FROM [dbo].[Hits] WHERE [Created] < @date AND [Extension] <> 'aspx'" },
                new { Days = searchesMainDays, Sql = "DELETE FROM [dbo].[Searches] WHERE [Created] < @date" },
                new { Days = visitstReportsDays, Sql = "DELETE FROM [dbo].[ReportVisitsWeb] WHERE [Date] < @date" },
                new { Days = visitstReportsDays, Sql = "DELETE FROM [dbo].[ReportVisitsSite] WHERE [Date] < @date" },
                new { Days = visitstReportsDays, Sql = "DELETE FROM [dbo].[ReportPageviews] WHERE [Date] < @date" },
                new { Days = visitstReportsDays, Sql = "DELETE FROM [dbo].[ReportMonthlyTrafficSources] WHERE [Month] < @date" },
                new { Days = docsReportsDays, Sql = "DELETE FROM [dbo].[ReportDocumentsUsage] WHERE [Date] < @date" },
                new { Days = docsReportsDays, Sql = "DELETE FROM [dbo].[ReportDailyDocumentsPopularity] WHERE [Date] < @date" },
                new { Days = docsReportsDays, Sql = "DELETE FROM [dbo].[ReportMonthlyTopContent] WHERE [Month] < @date" },
                new { Days = listsReportsDays, Sql = "DELETE FROM [dbo].[ReportListItemsUsage] WHERE [Date] < @date" },
                new { Days = listsReportsDays, Sql = "DELETE FROM [dbo].[ReportDailyListItemsPopularity] WHERE [Date] < @date" },
                new { Days = searchesReportsDays, Sql = "DELETE FROM [dbo].[ReportSearches] WHERE [Date] < @date" },
                new { Days = performanceReportsDays, Sql = "DELETE FROM [dbo].[ReportPerformance] WHERE [Date] < @date" },
            };
            using (SqlConnection connection = MLJobData.Open(MLConfig.Local.StatDatabase, "statistics"))
            {
                foreach (var group in groups.Where(g => g.Days > 0))
                {
                    using (var command = new SqlCommand(group.Sql, connection))
                    {
                        command.Parameters.Add("@date", SqlDbType.DateTime).Value = DateTime.Now.Date.AddDays(-group.Days);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }

    /// <summary>Moves the hits waiting in the queue database into the statistics database.</summary>
    public class MLQueueProcessingJob : SPJobDefinition
    {
        public const string jobName = "MLSTQueueProcessing";

        public MLQueueProcessingJob()
        {
        }

        public MLQueueProcessingJob(SPService service) : this(jobName, service, null, SPJobLockType.Job)
        {
        }

        public MLQueueProcessingJob(string name, SPService service, SPServer server, SPJobLockType lockType)
            : base(string.IsNullOrEmpty(name) ? jobName : name, service, server, lockType)
        {
            Title = "Queue processing";
            Schedule = new SPMinuteSchedule { Interval = 5 };
        }

        public MLQueueProcessingJob(SPService service, SPServer server) : this(jobName, service, server, SPJobLockType.Job)
        {
        }

        /// <summary>Hits of disabled site collections are dropped; the others become rows of Hits (their URLs rows of urls).</summary>
        public override void Execute(Guid targetInstanceId)
        {
            MLConfig config = MLConfig.Local;
            var disabled = new HashSet<Guid>(config.Policies.disabledSiteCollections ?? new Guid[0]);
            var queued = new DataTable();
            using (SqlConnection queue = MLJobData.Open(config.QueueDatabase, "queue"))
            using (SqlConnection statistics = MLJobData.Open(config.StatDatabase, "statistics"))
            {
                using (var adapter = new SqlDataAdapter("SELECT [Id], [Created], [SiteId], [WebAppId], [Url], [Extension], [UserLogin] FROM [dbo].[MLSTQueue] ORDER BY [Id]", queue))
                {
                    adapter.Fill(queued);
                }
                foreach (DataRow row in queued.Rows)
                {
                    if (disabled.Contains((Guid)row["SiteId"]))
                    {
                        continue;
                    }
                    using (var command = new SqlCommand("INSERT INTO [dbo].[Hits] ([Created], [SiteId], [WebAppId], [UrlId], [Extension], [UserLogin]) VALUES (@created, @site, @webApp, @url, @extension, @login)", statistics))
                    {
                        command.Parameters.Add("@created", SqlDbType.DateTime).Value = row["Created"];
                        command.Parameters.Add("@site", SqlDbType.UniqueIdentifier).Value = row["SiteId"];
                        command.Parameters.Add("@webApp", SqlDbType.UniqueIdentifier).Value = row["WebAppId"];
                        command.Parameters.Add("@url", SqlDbType.BigInt).Value = UrlId(statistics, (string)row["Url"]);
                        command.Parameters.Add("@extension", SqlDbType.NVarChar, 50).Value = row["Extension"];
                        command.Parameters.Add("@login", SqlDbType.NVarChar, 255).Value = row["UserLogin"];
                        command.ExecuteNonQuery();
                    }
                }
                if (queued.Rows.Count > 0)
                {
                    using (var command = new SqlCommand("DELETE FROM [dbo].[MLSTQueue] WHERE [Id] <= @id", queue))
                    {
                        command.Parameters.Add("@id", SqlDbType.BigInt).Value = queued.Rows[queued.Rows.Count - 1]["Id"];
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>The id of the URL in the urls table, adding it when it is not there.</summary>
        private static long UrlId(SqlConnection connection, string url)
        {
            object id = Scalar(connection, "SELECT [Id] FROM [dbo].[urls] WHERE [Url] = @url", url);
            if (id == null || id is DBNull)
            {
                Scalar(connection, "INSERT INTO [dbo].[urls] ([Url]) VALUES (@url)", url);
                id = Scalar(connection, "SELECT [Id] FROM [dbo].[urls] WHERE [Url] = @url", url);
            }
            return Convert.ToInt64(id);
        }

        private static object Scalar(SqlConnection connection, string sql, string url)
        {
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.Add("@url", SqlDbType.NVarChar, -1).Value = url;
                return command.ExecuteScalar();
            }
        }
    }

    /// <summary>Records the farm's site collections that the statistics database does not know yet in its sites table.</summary>
    public class MLSitesCrawlerJob : SPJobDefinition
    {
        public const string jobName = "MLSTSitesCrawler";

        public MLSitesCrawlerJob()
        {
        }

        public MLSitesCrawlerJob(SPService service) : this(jobName, service, null, SPJobLockType.Job)
        {
        }

        public MLSitesCrawlerJob(string name, SPService service, SPServer server, SPJobLockType lockType)
            : base(string.IsNullOrEmpty(name) ? jobName : name, service, server, lockType)
        {
            Title = "Site collections crawler";
            Schedule = new SPDailySchedule { BeginHour = 3 };
        }

        public MLSitesCrawlerJob(SPService service, SPServer server) : this(jobName, service, server, SPJobLockType.Job)
        {
        }

        public override void Execute(Guid targetInstanceId)
        {
            using (SqlConnection connection = MLJobData.Open(MLConfig.Local.StatDatabase, "statistics"))
            {
                var known = new HashSet<Guid>();
                using (var command = new SqlCommand("SELECT [siteid] FROM [dbo].[sites]", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        known.Add(reader.GetGuid(0));
                    }
                }
                foreach (SPWebApplication application in SPWebService.ContentService.WebApplications)
                {
                    foreach (SPSite site in application.Sites)
                    {
                        using (site)
                        {
                            if (!known.Add(site.ID))
                            {
                                continue;
                            }
                            using (var command = new SqlCommand("INSERT INTO [dbo].[sites] ([siteid], [url], [webappid]) VALUES (@site, @url, @webApp)", connection))
                            {
                                command.Parameters.Add("@site", SqlDbType.UniqueIdentifier).Value = site.ID;
                                command.Parameters.Add("@url", SqlDbType.NVarChar, -1).Value = site.Url;
                                command.Parameters.Add("@webApp", SqlDbType.UniqueIdentifier).Value = application.Id;
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
        }
    }

    internal static class MLJobData
    {
        /// <summary>An open connection to one of the configured databases; throws when none is configured.</summary>
        internal static SqlConnection Open(MLDatabase database, string kind)
        {
            if (database == null)
            {
                throw new InvalidOperationException("No " + kind + " database is configured.");
            }
            var connection = new SqlConnection(database.DatabaseConnectionString);
            connection.Open();
            return connection;
        }
    }
}
