/*
 * Gathers diagnostic facts about a statistics installation on the local SharePoint farm, and reads
 * or changes the state of its site feature on each site collection. Each public string property
 * wraps one lookup in TripleAttempting, which tries it up to three times and returns the last
 * exception message instead of throwing, so a failed lookup shows up as text in the report. The
 * lookups cover config values, the assembly version, SQL row counts, single oldest or newest rows,
 * and farm servers. GetInfoDataTable reads these properties in a fixed order into a two-column
 * attribute/value table, which ReportOverallInformation turns into text. A second path walks every
 * site collection in every web application, checks whether the statistics feature or its variant
 * for sites with UI version 4 or lower is active, and can activate or deactivate it for one site.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

using MAPILab.SharePoint.Statistics.Administration;

namespace DradeNo
{
    /// <summary>
    /// Static helper with no instance state; all caches below are static fields shared by every
    /// caller in the process.
    /// </summary>
    class MLStatisticsInfo
    {
        /// <summary>
        /// Lazily filled by StatSiteFeatureDefinition and then kept for the life of the process;
        /// nothing resets it.
        /// </summary>
        private static SPFeatureDefinition statSiteFeatureDefinition =  null;
        /// <summary>
        /// Same lazy cache as the field above, for the "MLStatSite14" definition.
        /// </summary>
        private static SPFeatureDefinition statSiteFeatureDefinition14 = null;
        /// <summary>
        /// Cached config, replaced by LocalConfig whenever MLConfig.Local reports a different
        /// Version.
        /// </summary>
        private static MLConfig localConfig = null;
        /// <summary>
        /// Returns the cached config unless it is missing or its Version differs from the current
        /// MLConfig.Local. QueueDb and StatDb read through here on every access, so a config change
        /// is picked up on the next call.
        /// </summary>
        private static MLConfig LocalConfig
        {
            get
            {
                // MLConfig.Local is read once for this comparison and again for the assignment
                // below when a refresh is needed.
                if ((localConfig == null) ||
                    (localConfig.Version != MLConfig.Local.Version))
                {
                    localConfig = MLConfig.Local;
                }
                return MLStatisticsInfo.localConfig;
            }
        }

        /// <summary>
        /// The first successful lookup is cached. If the definition is missing, the exception is
        /// thrown and the field stays null, so the next access scans the farm again.
        /// </summary>
        private static SPFeatureDefinition StatSiteFeatureDefinition
        {
            get
            {
                if (statSiteFeatureDefinition == null)
                {
                    statSiteFeatureDefinition = GetFeatureDefinitionByName("MLStatSite");
                    if (statSiteFeatureDefinition == null)
                        throw new Exception("There is no MLStatSite feature definition in the current farm.");
                }
                return statSiteFeatureDefinition;
            }
        }

        /// <summary>
        /// Lazily finds and caches the "MLStatSite14" definition. It is used only by
        /// HasSiteFeature(SPSite) for sites whose root web has UI version 4 or lower.
        /// </summary>
        private static SPFeatureDefinition StatSiteFeatureDefinition14
        {
            get
            {
                if (statSiteFeatureDefinition14 == null)
                {
                    statSiteFeatureDefinition14 = GetFeatureDefinitionByName("MLStatSite14");
                    if (statSiteFeatureDefinition14 == null)
                        throw new Exception("There is no MLStatSite feature definition in the current farm.");
                }
                return statSiteFeatureDefinition14;
            }
        }

        /// <summary>
        /// Not cached here; each access goes through LocalConfig, so it follows any config version
        /// change.
        /// </summary>
        private static MAPILab.SharePoint.Statistics.Administration.MLDatabase QueueDb
        {
            get { return LocalConfig.QueueDatabase; }
        }

        /// <summary>
        /// Like QueueDb, resolved through LocalConfig on every access.
        /// </summary>
        private static MAPILab.SharePoint.Statistics.Administration.MLDatabase StatDb
        {
            get { return LocalConfig.StatDatabase; }
        }

        /// <summary>
        /// Reads MLConfig.Local directly, not the LocalConfig cache. There are three outcomes:
        /// registered, trial with MaxTrialLeft formatted into the LicTrial template, or
        /// unregistered. Registered is tested only when TrialOrRegistered is true.
        /// </summary>
        public static string LicenseStatus
        {
            get
            {
                return TripleAttempting (
                    delegate() 
                    {
                        MAPILab.SharePoint.Statistics.Licensing.MLLicenseStatus licenseStatus = MLConfig.Local.LicenseStatus;
                        if (licenseStatus.TrialOrRegistered)
                        {
                            if (licenseStatus.Registered)
                            {
                                return CommonStrings.LicRegistered;
                            }
                            else
                            {
                                return string.Format(CommonStrings.LicTrial, licenseStatus.MaxTrialLeft);
                            }
                        }
                        else
                        {
                            return CommonStrings.LicUnregistered;
                        }
                    });
            }
        }

        /// <summary>
        /// File version of the assembly that holds MLConfig, read from that assembly's file on
        /// disk, not its assembly version.
        /// </summary>
        public static string InstallVersion
        {
            get
            {
                return TripleAttempting (
                    delegate()
                    {
                        return FileVersionInfo.GetVersionInfo (typeof (MLConfig).Assembly.Location).FileVersion;
                    }  
                );
            }
        }

        /// <summary>
        /// Each of these name and server properties reads the config anew through QueueDb or
        /// StatDb; a failure becomes the exception message.
        /// </summary>
        public static string QueueDbName
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return QueueDb.Name;
                    }
                );
            }
        }

        public static string QueueDbServer
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return QueueDb.Server.Name;
                    }
                );
            }
        }

        public static string StatDbName
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return StatDb.Name;
                    }
                );
            }
        }

        public static string StatDbServer
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return StatDb.Server.Name;
                    }
                );
            }
        }


        /// <summary>
        /// Row count of the MLSTQueue table in the queue database, returned as text.
        /// </summary>
        public static string QueueDbRecordsCount
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetRecordsCount(QueueDb.DatabaseConnectionString,"MLSTQueue").ToString();
                    }
                );
            }
        }

        /// <summary>
        /// Reads the MLSTVersion extended property of the statistics database, returned as text.
        /// </summary>
        public static string DatabaseVersion
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetDatabaseVersion(StatDb.DatabaseConnectionString).ToString();
                    }
                    );
            }
        }

        /// <summary>
        /// Row count of dbo.Hits in the statistics database.
        /// </summary>
        public static string HitsRecordsCount
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetRecordsCount(StatDb.DatabaseConnectionString, "dbo.Hits").ToString();
                    }
                );
            }
        }
        
        /// <summary>
        /// First means the row that sorts first ascending on the table's ordering column, Last the
        /// one that sorts first descending; see SortDirection.
        /// </summary>
        public static string FirstQueueRecord
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetQueueRecord(RowPosition.First);
                    }
                );
            }
        }

        public static string LastQueueRecord
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetQueueRecord(RowPosition.Last);
                    }
                );
            }
        }

        public static string FirstHitsRecord
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetHitsRecord(RowPosition.First);
                    }
                );
            }
        }

        public static string LastHitsRecord
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetHitsRecord(RowPosition.Last);
                    }
                );
            }
        }

        public static string FirstPageviewsRecord
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetPageviewsRecord(RowPosition.First);
                    }
                );
            }
        }

        public static string LastPageviewsRecord
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetPageviewsRecord(RowPosition.Last);
                    }
                );
            }
        }

        public static string FirstDocPopularityRecord
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetDocPopularityRecord(RowPosition.First);
                    }
                );
            }
        }

        public static string LastDocPopularityRecord
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetDocPopularityRecord(RowPosition.Last);
                    }
                );
            }
        }

        public static string FirstListItemsPopularity
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetListItemsPopularityRecord(RowPosition.First);
                    }
                );
            }
        }

        public static string LastListItemsPopularity
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return GetListItemsPopularityRecord(RowPosition.Last);
                    }
                );
            }
        }

        /// <summary>
        /// Number of servers registered in the local farm, as text.
        /// </summary>
        public static string ServersCount
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        return SPFarm.Local.Servers.Count.ToString();
                    }
                );
            }
        }

        /// <summary>
        /// Server names joined with ';' and no trailing separator. For servers A and B the builder
        /// holds "A;B;" and becomes "A;B". An empty server collection gives "".
        /// </summary>
        public static string Servers
        {
            get
            {
                return TripleAttempting(
                    delegate()
                    {
                        StringBuilder servers = new StringBuilder();
                        foreach (SPServer server in SPFarm.Local.Servers)
                        {
                            servers.AppendFormat("{0};", server.Name);
                        }
                        if (servers.Length > 0)
                        {
                            // remove last ";"
                            servers.Remove(servers.Length - 1, 1);
                        }
                        return servers.ToString();
                    }
                );
            }
        }

        /// <summary>
        /// Linear scan of the farm's feature definitions comparing DisplayName with ==, which is
        /// exact and case-sensitive. It returns the first match, or null when none matches.
        /// </summary>
        private static SPFeatureDefinition GetFeatureDefinitionByName(string name)
        {
            foreach (SPFeatureDefinition featureDef in SPFarm.Local.FeatureDefinitions)
            {
                if (featureDef.DisplayName == name)
                {
                    return featureDef;
                }
            }
            return null;
        }
				
        /// <summary>
        /// Opens a dedicated connection for each call. tableName is placed into the SQL text as is,
        /// so callers pass fixed table names from code. A CommandTimeout of 0 makes the count wait
        /// without limit on a large table.
        /// </summary>
        private static long GetRecordsCount(string sqlConStr, string tableName)
        {
            long res = 0;
            using (SqlConnection sqlCon = new SqlConnection(sqlConStr))
            {
                sqlCon.Open();
                using (SqlCommand cmd = sqlCon.CreateCommand())
                {
                    cmd.CommandTimeout = 0;
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("select COUNT(*) from {0}", tableName);
                    // The scalar is converted through its string form, so any numeric type that
                    // COUNT returns parses into a long.
                    res = long.Parse(cmd.ExecuteScalar().ToString());
                }
            }
            return res;
        }

        /// <summary>
        /// Reads a database-level extended property, one with class, major_id and minor_id all 0,
        /// named MLSTVersion, cast to int.
        /// </summary>
        private static int GetDatabaseVersion(string sqlConStr)
        {
            int res = 0;
            using (SqlConnection sqlCon = new SqlConnection(sqlConStr))
            {
                sqlCon.Open();
                using (SqlCommand cmd = sqlCon.CreateCommand())
                {
                    cmd.CommandTimeout = 0;
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "SELECT CAST(p.value as int) FROM sys.extended_properties AS p WHERE(p.major_id = 0 AND p.minor_id = 0 AND p.class=0)and(p.name= N'MLSTVersion')";
                    // If the property is absent, ExecuteScalar returns null and ToString throws;
                    // through TripleAttempting that ends up as the exception message text.
                    res = int.Parse(cmd.ExecuteScalar().ToString());
                }
            }
            return res;
        }

        /// <summary>
        /// Runs func up to three times in a row with no delay and returns the first result that
        /// does not throw. If func fails, fails, then succeeds, the third result is returned. If
        /// all three fail, the message of the third exception is returned, so callers cannot tell a
        /// value from an error by type.
        /// </summary>
        static string TripleAttempting(Func<string> func)
        {
            string err = string.Empty;
            for (int i=0; i<3; ++i)
            {
                try
                {
                    return func();
                    
                }
                catch (Exception ex)
                {
                    err = ex.Message;
                }
            }
            return err;
        }

        /// <summary>
        /// Only the names matter here. SortDirection maps them to SQL keywords, and the numeric
        /// values are not used in this code.
        /// </summary>
        private enum RowPosition
        {
            Last  = 0,
            First = 1
        }

        /// <summary>
        /// Oldest or newest MLSTQueue row by Created, shown as "Id = …, Created = …". An empty
        /// table gives "N/A". A missing Id or Created column throws KeyNotFoundException, which the
        /// calling property turns into its message.
        /// </summary>
        private static string GetQueueRecord(RowPosition rPos)
        {
            string res = "N/A";
            Dictionary<string, string> recordDict = GetRowDictionary(QueueDb.DatabaseConnectionString, "MLSTQueue", "Created", rPos);
            if (recordDict.Count > 0)
            {
                res = string.Format("Id = {0}, Created = {1}", recordDict["Id"], recordDict["Created"]);
            }
            
            return res;
        }

        /// <summary>
        /// Same as GetQueueRecord, for dbo.Hits in the statistics database.
        /// </summary>
        private static string GetHitsRecord(RowPosition rPos)
        {
            string res = "N/A";
            Dictionary<string, string> recordDict = GetRowDictionary(StatDb.DatabaseConnectionString, "dbo.Hits", "Created", rPos);
            if (recordDict.Count > 0)
            {
                res = string.Format("Id = {0}, Created = {1}", recordDict["Id"], recordDict["Created"]);
            }

            return res;
        }

        /// <summary>
        /// Orders dbo.ReportPageviews by Id, not by date, and shows its Date column under the label
        /// "Created".
        /// </summary>
        private static string GetPageviewsRecord(RowPosition rPos)
        {
            string res = "N/A";
            Dictionary<string, string> recordDict = GetRowDictionary(StatDb.DatabaseConnectionString, "dbo.ReportPageviews", "Id", rPos);
            if (recordDict.Count > 0)
            {
                res = string.Format("Id = {0}, Created = {1}", recordDict["Id"], recordDict["Date"]);
            }

            return res;
        }

        /// <summary>
        /// Orders by Date and shows only the date; an empty table gives "N/A".
        /// </summary>
        private static string GetDocPopularityRecord(RowPosition rPos)
        {
            string res = "N/A";

            Dictionary<string, string> recordDict = GetRowDictionary(StatDb.DatabaseConnectionString, "dbo.ReportDailyDocumentsPopularity", "Date", rPos);
            if (recordDict.Count > 0)
            {
                res = string.Format("Created = {0}", recordDict["Date"]);
            }

            return res;
        }

        /// <summary>
        /// Same shape as GetDocPopularityRecord, for dbo.ReportDailyListItemsPopularity.
        /// </summary>
        private static string GetListItemsPopularityRecord(RowPosition rPos)
        {
            string res = "N/A";

            Dictionary<string, string> recordDict = GetRowDictionary(StatDb.DatabaseConnectionString, "dbo.ReportDailyListItemsPopularity", "Date", rPos);
            if (recordDict.Count > 0)
            {
                res = string.Format("Created = {0}", recordDict["Date"]);
            }

            return res;
        }

        /// <summary>
        /// First maps to "ASC" and Last to "DESC". Any other value gives "", which leaves the ORDER
        /// BY without a direction, and SQL Server then sorts ascending.
        /// </summary>
        private static string SortDirection(RowPosition rPos)
        { 
            switch (rPos)
            {
                case RowPosition.First:
                    {
                        return "ASC";
                    }
                case RowPosition.Last:
                    {
                        return "DESC";
                    }
            }
            return "";
        }

        /// <summary>
        /// Returns the top row of tableName ordered by orderColumn as a column-name-to-string map,
        /// or an empty map if the table has no rows. Table and column names are placed into the SQL
        /// text as is. NULL values become "" through DBNull.ToString. Two result columns with the
        /// same name would make Dictionary.Add throw.
        /// </summary>
        private static Dictionary<string, string> GetRowDictionary(string sqlConStr, string tableName, string orderColumn, RowPosition rPos)
        {
            Dictionary<string, string> recordDict = new Dictionary<string, string>();
            using (SqlConnection conn = new SqlConnection(sqlConStr))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandTimeout = 0;
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("Select TOP 1 * from {0} order by {1} {2}", tableName, orderColumn, SortDirection(rPos));
                    using (SqlDataReader rdr = cmd.ExecuteReader())
                    {
                        if (rdr.HasRows)
                        {
                            // TOP 1 returns at most one row, so a single Read is enough after
                            // HasRows.
                            rdr.Read();
                            for (int i = 0; i < rdr.FieldCount; i++)
                            {
                                recordDict.Add(rdr.GetName(i), rdr[i].ToString());
                            }
                        }
                        rdr.Close();
                    }
                }
            }
            return recordDict;
        }

        /// <summary>
        /// Builds the report table. Every value row reads a property that runs its own lookup,
        /// usually opening its own SQL connection, so building the table costs many round trips.
        /// Those properties do not throw; MLJobsInfo.GetDisabledTimerInstances near the end is
        /// called directly, so an exception from it reaches the caller.
        /// </summary>
        public static DataTable GetInfoDataTable()
        {
            DataTable res = new DataTable("OverallInfo");

            res.Columns.Add(CommonStrings.GnrlInfTblAttribute);
            res.Columns.Add(CommonStrings.GnrlInfTblValue);

            DataRow row = res.NewRow();
            row[CommonStrings.GnrlInfTblAttribute] = CommonStrings.GnrlInfInstallVersion;
            row[CommonStrings.GnrlInfTblValue] = InstallVersion;
            res.Rows.Add(row);
            
            row = res.NewRow();
            row[CommonStrings.GnrlInfTblAttribute] = CommonStrings.GnrlInfTimestamp;
            // Local time. In a .NET custom format the "/" is replaced by the current culture's
            // date separator.
            row[CommonStrings.GnrlInfTblValue] = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            res.Rows.Add(row);

            row = res.NewRow();
            row[CommonStrings.GnrlInfTblAttribute] = CommonStrings.GnrlInfStatDbServer;
            row[CommonStrings.GnrlInfTblValue] = StatDbServer;
            res.Rows.Add(row);

            // Rows.Add with values fills the columns in order, attribute first and value second,
            // which is the same as the NewRow pattern above.
            res.Rows.Add(CommonStrings.GnrlInfStatDbName, StatDbName);
            res.Rows.Add(CommonStrings.DbVersion, DatabaseVersion);
            res.Rows.Add(CommonStrings.GnrlInfQueueDbServer, QueueDbServer);
            res.Rows.Add(CommonStrings.GnrlInfQueueDbName, QueueDbName);
            res.Rows.Add(CommonStrings.GnrlInfQueueRecCount, QueueDbRecordsCount);
            res.Rows.Add(CommonStrings.GnrlInfStatHitsRecCount, HitsRecordsCount);
            res.Rows.Add(CommonStrings.GnrlInfOldQueueRec, FirstQueueRecord);
            res.Rows.Add(CommonStrings.GnrlInfNewQueueRec, LastQueueRecord);
            res.Rows.Add(CommonStrings.GnrlInfOldHitRec, FirstHitsRecord);
            res.Rows.Add(CommonStrings.GnrlInfNewHitRec, LastHitsRecord);
            res.Rows.Add(CommonStrings.GnrlInfOldPageviewsRec, FirstPageviewsRecord);
            res.Rows.Add(CommonStrings.GnrlInfNewPageviewsRec, LastPageviewsRecord);
            res.Rows.Add(CommonStrings.GnrlInfOldDocPopularityRec, FirstDocPopularityRecord);
            res.Rows.Add(CommonStrings.GnrlInfNewDocPopularityRec, LastDocPopularityRecord);
            res.Rows.Add(CommonStrings.GnrlInfOldListItemsPopularityRec, FirstListItemsPopularity);
            res.Rows.Add(CommonStrings.GnrlInfNewListItemsPopularityRec, LastListItemsPopularity);
            res.Rows.Add(CommonStrings.GnrlInfServerCount, ServersCount);
            res.Rows.Add(CommonStrings.GnrlInfServers, Servers);
            res.Rows.Add(CommonStrings.GnrlInfLicStatus, LicenseStatus);
            List<string> disabledTimers = MLJobsInfo.GetDisabledTimerInstances();
            // Disabled timer instances are joined with "; ", or "-" when there are none.
            res.Rows.Add(CommonStrings.GnrlInfDisabledTimer, disabledTimers.Count > 0 ? string.Join("; ", disabledTimers.ToArray()) : "-");

            return res;
        }

        /// <summary>
        /// Collects the ID of every site collection in every web application of the local farm.
        /// Each SPSite from the enumeration is disposed as soon as its ID is read.
        /// </summary>
        private static List<Guid> GetSiteCollections()
        {
            List<Guid> siteCol = new List<Guid>();

            SPWebServiceCollection wsc = new SPWebServiceCollection(SPFarm.Local);
            if (wsc != null)
            {
                foreach (SPWebService ws in wsc)
                {
                    if (ws.WebApplications != null)
                    {
                        foreach (SPWebApplication spw in ws.WebApplications)
                        {
                            if (spw.Sites != null)
                            {
                                foreach (SPSite site in spw.Sites)
                                {
                                    // The finally block disposes the site even if reading its ID
                                    // throws; that exception still propagates and ends the whole
                                    // walk.
                                    try
                                    {
                                        if (site == null)
                                            continue;

                                        siteCol.Add(site.ID);
                                    }
                                    finally
                                    {
                                        if (site != null)
                                        {
                                            site.Dispose();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return siteCol;
        }

        /// <summary>
        /// Starts from the main definition, found by a fresh farm scan that throws if it is
        /// missing. It switches to the "14" definition when the root web's UI version is 4 or
        /// lower. Any exception in that step, including a missing "14" definition or an unreadable
        /// root web, is swallowed and the main definition is kept.
        /// </summary>
        private static SPFeatureDefinition GetFeatureDefinition(SPSite site)
        {
            SPFeatureDefinition sf = GetFeatureDefinition();
            try
            {
                if (site.RootWeb.UIVersion <= 4)
                {
                    sf = GetFeatureDefinition14();
                }
            }
            catch {}
            return sf;
        }

        /// <summary>
        /// An exception, such as a missing site or feature definition, is thrown to the caller.
        /// </summary>
        private static bool HasSiteFeature(Guid siteId)
        {
            // Opens the site by ID. Both a missing site and a missing main definition throw here,
            // as the summary states.
            using (SPSite site = new SPSite(siteId))
            {
                SPFeatureDefinition sf = GetFeatureDefinition(site);
                    // Compares each activated feature's definition ID with the chosen one; the
                    // first match returns true.
                    foreach (SPFeature sfi in site.Features)
                    {
                        if (sfi.DefinitionId == sf.Id)
                        {
                            return true;
                        }
                    }
                }
            return false;
        }

        private static bool HasSiteFeature(SPSite site)
        {
            bool hasFeature = (site.Features[MLStatisticsInfo.StatSiteFeatureDefinition.Id] != null);
            try
            {
                if (site.RootWeb.UIVersion <= 4)
                {
                    hasFeature = (site.Features[MLStatisticsInfo.StatSiteFeatureDefinition14.Id] != null);
                }
            }
            catch { }
            return hasFeature;
        }

        /// <summary>
        /// Returns at once if the feature is already active. An error in that check is thrown to
        /// the caller.
        /// </summary>
        public static void ActivateFeature(Guid siteId)
        {
            if (HasSiteFeature(siteId))
            {
                return;
            }
            // The site is opened a second time here, since HasSiteFeature disposed its own
            // instance. The definition is chosen by the same UI-version rule as the check.
            using (SPSite site = new SPSite(siteId))
            {
                SPFeatureDefinition sf = GetFeatureDefinition(site);
                site.Features.Add(sf.Id);
            }
        }
		
        /// <summary>
        /// Scans the farm on every call with no caching. Unlike GetFeatureDefinitionByName it
        /// throws instead of returning null.
        /// </summary>
        private static SPFeatureDefinition GetFeatureDefinition()
        {
            foreach (SPFeatureDefinition featureDef in SPFarm.Local.FeatureDefinitions)
            {
                if (featureDef.DisplayName == "MLStatSite")
                {
                    return featureDef;
                }
            }
            throw new Exception("Local farm has no MLStatSite feature");
        }		
		
        /// <summary>
        /// Same as GetFeatureDefinition, for "MLStatSite14".
        /// </summary>
        private static SPFeatureDefinition GetFeatureDefinition14()
        {
            foreach (SPFeatureDefinition featureDef in SPFarm.Local.FeatureDefinitions)
            {
                if (featureDef.DisplayName == "MLStatSite14")
                {
                    return featureDef;
                }
            }
            throw new Exception("Local farm has no MLStatSite14 feature");
        }

        /// <summary>
        /// Does nothing unless the feature is found; an error in that check is thrown to the
        /// caller. The definition removed follows the same UI version rule as activation.
        /// </summary>
        public static void DeactivateFeature(Guid siteId)
        {
            if (!HasSiteFeature(siteId))
            {
                return;
            }
            // The site is reopened because HasSiteFeature disposed its own instance.
            using (SPSite site = new SPSite(siteId))
            {
                SPFeatureDefinition sf = GetFeatureDefinition(site);
                site.Features.Remove(sf.Id);
            }
        }

        /// <summary>
        /// создание списка сайт коллекций с признаком наличия feature статистики
        /// </summary>
        public static List<SiteFeatureStatus> GetSitesCollectionFeature()
        {
            // The walk is the same as GetSiteCollections, but each entry also holds the feature
            // state from HasSiteFeature(SPSite) and the site URL.
            List<SiteFeatureStatus> siteCol = new List<SiteFeatureStatus>();

            SPWebServiceCollection wsc = new SPWebServiceCollection(SPFarm.Local);
            if (wsc != null)
            {
                foreach (SPWebService ws in wsc)
                {
                    if (ws.WebApplications != null)
                    {
                        foreach (SPWebApplication spw in ws.WebApplications)
                        {
                            if (spw.Sites != null)
                            {
                                foreach (SPSite site in spw.Sites)
                                {
                                    try
                                    {
                                        if (site == null)
                                            continue;

                                        // ID, feature state and Url are all read before the
                                        // finally block disposes the site, so SiteFeatureStatus
                                        // holds plain values only.
                                        siteCol.Add(new SiteFeatureStatus(site.ID, HasSiteFeature(site), site.Url));
                                    }
                                    finally
                                    {
                                        if (site != null)
                                        {
                                            site.Dispose();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return siteCol;
        }

        /// <summary>
        /// A heading line, then the formatted GetInfoDataTable. All of its lookups run again on
        /// every call.
        /// </summary>
        public static string ReportOverallInformation()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}:{1}", "General information", Environment.NewLine);
            sb.Append(Helper.DataTableToFormattedString(MLStatisticsInfo.GetInfoDataTable()));
            return sb.ToString();
        }

        /// <summary>
        /// One row per site collection with its URL and the Enabled or Disabled string. An
        /// exception from GetSitesCollectionFeature reaches the caller, so no partial table is
        /// returned.
        /// </summary>
        public static string ReportSitesAndFeatures()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}:{1}", "Sites collection and Harepoint Analytics feature", Environment.NewLine);
            DataTable dt = new DataTable();
            dt.Columns.Add(CommonStrings.FeatureTblSites );
            dt.Columns.Add(CommonStrings.FeatureTblFeature);
            foreach (SiteFeatureStatus sfs in MLStatisticsInfo.GetSitesCollectionFeature())
            {
                dt.Rows.Add(sfs.Url, sfs.HasFeature ? CommonStrings.Enabled : CommonStrings.Disabled);
            }
            sb.Append(Helper.DataTableToFormattedString(dt));
            return sb.ToString();
        }

        /// <summary>
        /// Fills a table from the Sql.ActiveQueries text, with every "#ANDBNAME#" replaced by
        /// StatDbName. It is not wrapped in TripleAttempting, so connection and query errors reach
        /// the caller. No CommandTimeout is set, so the SqlCommand default applies.
        /// </summary>
        public static DataTable GetActiveQueries()
        {
            string conStr = StatDb.DatabaseConnectionString;
            DataTable queries = new DataTable();
            using (SqlConnection connection = new SqlConnection(conStr))
            {
                using (SqlCommand cmd = connection.CreateCommand())
                {
                    connection.Open();
                    cmd.CommandType = CommandType.Text;
                    // StatDbName comes through TripleAttempting, so if its lookup fails the
                    // exception message text is substituted in place of the database name.
                    cmd.CommandText = Sql.ActiveQueries.Replace("#ANDBNAME#", StatDbName);
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(queries);
                    }
                }
            }
            return queries;
        }
    }
}
