/*
 * Runs installation checks for a SharePoint farm and reports each result as rows in a six-column
 * DataTable: main section, sub item, server, web application, Pass/Fail status and message. Each
 * public section method builds its child rows, usually scoring each one through GetRowWithStatus
 * with a lambda check. It then derives a summary row from whether any child failed and inserts
 * that row at index 0. Per-server checks skip servers that are offline or have an invalid role,
 * ping the rest, reach their files through administrative shares and read OS facts through WMI.
 * ReportInstallationCheck merges every section table in a fixed order and formats the result as
 * text.
 */
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net.NetworkInformation;
using System.Xml;
using MAPILab.SharePoint.Statistics.Administration;
using MAPILab.SharePoint.Statistics.Common;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Text;

namespace DradeNo
{
    /// <summary>
    /// Has no fields, so every check reads current farm state afresh and the public methods can be
    /// called in any order.
    /// </summary>
    class MLInstallationChecker
    {
        /// <summary>
        /// Parameterless check consumed by GetRowWithStatus: true means Pass, false means Fail, and
        /// a thrown exception means Fail with the exception message.
        /// </summary>
        public delegate bool RowChecker();

        #region Info methods

        /// <summary>
        /// Every section returns this same set of columns, so DataTable.Merge can stack sections
        /// into one report without schema conflicts. Columns added without a type are strings,
        /// which is why IsFailExist compares status as text.
        /// </summary>
        private static DataTable GetEmptyInstallationDataTable()
        {
            DataTable retval = new DataTable();
            retval.Columns.Add(new DataColumn(CommonStrings.InstallTblMain));
            retval.Columns.Add(new DataColumn(CommonStrings.InstallTblSub));
            retval.Columns.Add(new DataColumn(CommonStrings.InstallTblServer));
            retval.Columns.Add(new DataColumn(CommonStrings.InstallTblWebApp));
            retval.Columns.Add(new DataColumn(CommonStrings.InstallTblStatus));
            retval.Columns.Add(new DataColumn(CommonStrings.InstallTblMessage));
            
            return retval;
        }

        /// <summary>
        /// Single-row section that passes when an MLConfig object is found as a child of the local
        /// farm. CheckMLConfig swallows its own exceptions, so this row never carries a message.
        /// </summary>
        public static DataTable MLConfigCheck()
        {
            DataTable retval = GetEmptyInstallationDataTable();

            DataRow row = retval.NewRow();
            row[CommonStrings.InstallTblMain] = "MLConfig";
            row = GetRowWithStatus(() =>
            {
                return CheckMLConfig();
            }, row);
            
            retval.Rows.Add(row);

            return retval;
        }

        /// <summary>
        /// Adds one child row per name in MLInstallationVars.featuresNames, each passing when a
        /// farm feature definition has that display name. The summary row is created first but
        /// inserted only after the children are scored. NewRow does not add a row to Rows, so
        /// IsFailExist sees only the children. An empty name list yields a lone Pass summary.
        /// </summary>
        public static DataTable MLFeaturesDefinitions()
        {
            DataTable retval = GetEmptyInstallationDataTable();

            // Read once and reused by the check in every iteration.
            SPFarm farm = SPFarm.Local;

            DataRow row = retval.NewRow();
            row[CommonStrings.InstallTblMain] = CommonStrings.InstallFeatureDefinitions;
            foreach (string featureName in MLInstallationVars.featuresNames)
            {
                DataRow rowFeature = retval.NewRow();
                rowFeature[CommonStrings.InstallTblMain] = CommonStrings.InstallFeatureDefinitions;
                rowFeature[CommonStrings.InstallTblSub] = featureName;

                rowFeature = GetRowWithStatus(() =>
                {
                    return CheckFeatureDefinitions(farm, featureName);
                }, rowFeature);

                retval.Rows.Add(rowFeature);
            }

            if (IsFailExist(retval))
            {
                row[CommonStrings.InstallTblStatus] = CommonStrings.InstallFail;
            }
            else
            {
                row[CommonStrings.InstallTblStatus] = CommonStrings.InstallPass;
            }

            // Inserting at index 0 keeps the summary row above its children in the merged report.
            retval.Rows.InsertAt(row, 0);
            return retval;
        }



        /// <summary>
        /// Checks the same feature list against both the content web service and the central
        /// administration web service, then merges the two tables. No primary key is defined, so
        /// Merge appends rows. Each feature name therefore appears once per service, labelled with
        /// that service's section name.
        /// </summary>
        public static DataTable MLWebServiceFeatures()
        {
            DataTable retval = GetEmptyInstallationDataTable();
            DataRow row = retval.NewRow();
            row[CommonStrings.InstallTblMain] = CommonStrings.InstallWebServiceFeatures;

            DataTable contentServiceTable = MLWebServiceFeatureByService
                (
                    SPWebService.ContentService,
                    CommonStrings.InstallContentWebServiceFeatures,
                    MLInstallationVars.webServiceFeatures
                );

            DataTable adminServiceTable = MLWebServiceFeatureByService
                (
                    SPWebService.AdministrationService,
                    CommonStrings.InstallAdminWebServiceFeatures1,
                    MLInstallationVars.webServiceFeatures
                );

            retval.Merge(contentServiceTable);
            retval.Merge(adminServiceTable);

            // Evaluated after both merges and before the summary joins the table, so the summary's
            // own empty status is not counted.
            row = GetRowWithStatus(() =>
            {
                return !IsFailExist(retval);
            }, row);

            retval.Rows.InsertAt(row, 0);
            return retval;
        }

        /// <summary>
        /// Checks that each central administration feature is activated on the first site
        /// collection of the central administration web application.
        /// </summary>
        public static DataTable MLSitesFeatures()
        {
            DataTable retval = GetEmptyInstallationDataTable();

            DataRow row = retval.NewRow();
            row[CommonStrings.InstallTblMain] = CommonStrings.InstallSitesFeatures;
            // Any exception outside the per-feature checks marks the summary Fail with its
            // message, for example when the web application has no site collection. Child rows
            // already added stay in the table.
            try
            {
                // The using block disposes this SPSite. CheckSiteFeatureActivated opens its own
                // SPSite from the ID, so only the ID leaves this scope.
                using (SPSite CASite = SPAdministrationWebApplication.Local.Sites[0])
                {
                    foreach (string featureName in MLInstallationVars.centralAdministrationFeatures)
                    {
                        DataRow rowFeature = retval.NewRow();
                        // Child rows use the central administration label, while the summary row
                        // uses the general sites label.
                        rowFeature[CommonStrings.InstallTblMain] = CommonStrings.InstallCASitesFeatures;
                        rowFeature[CommonStrings.InstallTblSub] = featureName;

                        rowFeature = GetRowWithStatus(() =>
                        {
                            return CheckSiteFeatureActivated(CASite.ID, featureName);
                        }, rowFeature);

                        retval.Rows.Add(rowFeature);
                    }
                }

                row = GetRowWithStatus(() =>
                {
                    return !IsFailExist(retval);
                }, row);
            }
            catch (Exception ex)
            {
                row[CommonStrings.InstallTblStatus] = CommonStrings.InstallFail;
                row[CommonStrings.InstallTblMessage] = ex.Message;
            }

            retval.Rows.InsertAt(row, 0);
            return retval;
        }

        /// <summary>
        /// Selects the MAPILab assembly list and section label inside MLAssemblies.
        /// </summary>
        public static DataTable MLAssembliesMapilab()
        {
            return MLAssemblies(true);
        }

        /// <summary>
        /// Selects the DevExpress assembly list and section label inside MLAssemblies.
        /// </summary>
        public static DataTable MLAssembliesDevexpress()
        {
            return MLAssemblies(false);
        }

        /// <summary>
        /// Walks every online farm server with a valid role, then each enabled web service instance
        /// on it. For each web application zone (each IisSettings entry), it checks the web.config
        /// in that zone's IIS folder. A server that fails the ping gets one Fail row covering all
        /// web.configs. An exception while enumerating a server adds one Fail row with its message,
        /// and the loop moves on to the next server.
        /// </summary>
        public static DataTable MLWebConfigs()
        {
            DataTable retval = GetEmptyInstallationDataTable();
            foreach (SPServer server in SPFarm.Local.Servers)
            {
                try
                {
                    // Servers that are not Online or have the Invalid role are skipped silently
                    // and add no row at all.
                    if (server.Status != SPObjectStatus.Online || server.Role == SPServerRole.Invalid)
                    {
                        continue;
                    }

                    if (!IsServerAvailable(server.Name))
                    {
                        DataRow row = retval.NewRow();
                        row = GetServerNotAvailableRow(CommonStrings.InstallWebConfig, CommonStrings.InstallAllWebconfigs, server.Name, row);
                        retval.Rows.Add(row);
                        continue;
                    }

                    // Only service instances hosted on this server are enumerated, and disabled
                    // ones are skipped below.
                    foreach (SPWebServiceInstance instance in new SPWebServiceInstanceCollection(server))
                    {
                        if (instance.Status != SPObjectStatus.Disabled)
                        {
                            foreach (SPWebApplication webApp in ((SPWebService)instance.Service).WebApplications)
                            {
                                foreach (SPIisSettings webSettings in webApp.IisSettings.Values)
                                {
                                    // A web application without a Name falls back to its
                                    // DisplayName for the report column.
                                    string webAppName = string.IsNullOrEmpty(webApp.Name) ? webApp.DisplayName : webApp.Name;
                                    // Each zone contributes one row per expected modification, so
                                    // a web application extended to two zones appears twice, with
                                    // two different folders checked.
                                    retval.Merge(MLWebConfigsHelper(server.Name, webAppName, webSettings.Path.FullName));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DataRow row = retval.NewRow();
                    row[CommonStrings.InstallTblMain] = CommonStrings.InstallWebConfig;
                    row[CommonStrings.InstallTblServer] = server.Name;
                    row[CommonStrings.InstallTblStatus] = CommonStrings.InstallFail;
                    row[CommonStrings.InstallTblMessage] = ex.Message;
                    retval.Rows.Add(row);
                }
            }

            // The summary is scored over every server's rows. If no server qualified, the table is
            // empty and the summary shows Pass.
            DataRow summaryRow = retval.NewRow();
            summaryRow[CommonStrings.InstallTblMain] = CommonStrings.InstallWebConfig;
            summaryRow = GetRowWithStatus(() =>
            {
                return !IsFailExist(retval);
            }, summaryRow);
            retval.Rows.InsertAt(summaryRow, 0);

            return retval;
        }

        /// <summary>
        /// Uses the same traversal as MLWebConfigs, but checks each global resource file under the
        /// zone's App_GlobalResources folder. Row count multiplies: qualifying servers × enabled
        /// instances × web applications × zones × resource names.
        /// </summary>
        public static DataTable MLResources()
        {
            DataTable retval = GetEmptyInstallationDataTable();
            foreach (SPServer server in SPFarm.Local.Servers)
            {
                try
                {
                    if (server.Status != SPObjectStatus.Online || server.Role == SPServerRole.Invalid)
                    {
                        continue;
                    }

                    if (!IsServerAvailable(server.Name))
                    {
                        DataRow row = retval.NewRow();
                        row = GetServerNotAvailableRow(CommonStrings.InstallResources, CommonStrings.InstallAllResources, server.Name, row);
                        retval.Rows.Add(row);
                        continue;
                    }

                    foreach (SPWebServiceInstance instance in new SPWebServiceInstanceCollection(server))
                    {
                        if (instance.Status != SPObjectStatus.Disabled)
                        {
                            foreach (SPWebApplication webApp in ((SPWebService)instance.Service).WebApplications)
                            {
                                foreach (SPIisSettings webSettings in webApp.IisSettings.Values)
                                {
                                    foreach (string resCheck in MLInstallationVars.globalResourcesNames)
                                    {
                                        string filePath = Path.Combine(webSettings.Path.FullName, "App_GlobalResources");
                                        filePath = Path.Combine(filePath, resCheck);

                                        DataRow row = retval.NewRow();
                                        row[CommonStrings.InstallTblMain] = CommonStrings.InstallResources;
                                        row[CommonStrings.InstallTblServer] = server.Name;
                                        row[CommonStrings.InstallTblSub] = resCheck;
                                        string webAppName = string.IsNullOrEmpty(webApp.Name) ? webApp.DisplayName : webApp.Name;
                                        row[CommonStrings.InstallTblWebApp] = webAppName;                                                

                                        // The lambda runs immediately inside GetRowWithStatus, so
                                        // it uses this iteration's server and path. An exception
                                        // from the check becomes a Fail row with its message
                                        // instead of aborting the server.
                                        row = GetRowWithStatus(() =>
                                        {
                                            return CheckFileExist(server.Name, filePath);
                                        }, row);

                                        retval.Rows.Add(row);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DataRow row = retval.NewRow();
                    row[CommonStrings.InstallTblMain] = CommonStrings.InstallResources;
                    row[CommonStrings.InstallTblServer] = server.Name;
                    row[CommonStrings.InstallTblStatus] = CommonStrings.InstallFail;
                    row[CommonStrings.InstallTblMessage] = ex.Message;
                    retval.Rows.Add(row);
                }
            }

            DataRow summaryRow = retval.NewRow();
            summaryRow[CommonStrings.InstallTblMain] = CommonStrings.InstallResources;
            summaryRow = GetRowWithStatus(() =>
            {
                return !IsFailExist(retval);
            }, summaryRow);
            retval.Rows.InsertAt(summaryRow, 0);
            return retval;
        }

        /// <summary>
        /// Lists every job name from the values returned by GetAllMLJobs and marks it Fail when it
        /// appears in the not-deployed list. List.Contains compares strings exactly, so a name
        /// differing only in case between the two sources counts as deployed. Exceptions from
        /// either lookup are not caught here and reach the caller.
        /// </summary>
        public static DataTable MLTimerJobs()
        {
            DataTable retval = GetEmptyInstallationDataTable();
            Dictionary<string, string> allJobs = MLAdditionalXmlHelper.GetAllMLJobs();
            List<string> notDeployedJobs = MLJobsInfo.GetNotDeployedMLJobs();
            foreach (string jobName in allJobs.Values)
            {
                DataRow row = retval.NewRow();
                row[CommonStrings.InstallTblMain] = CommonStrings.InstallTimerJobs;
                row[CommonStrings.InstallTblSub] = jobName;
                row[CommonStrings.InstallTblStatus] = notDeployedJobs.Contains(jobName) ? CommonStrings.InstallFail : CommonStrings.InstallPass;
                retval.Rows.Add(row);
            }

            DataRow main = retval.NewRow();
            main[CommonStrings.InstallTblMain] = CommonStrings.InstallTimerJobs;
            
            main= GetRowWithStatus(() =>
            {
                return !IsFailExist(retval);
            }, main);

            retval.Rows.InsertAt(main, 0);
            return retval;
        }

        /// <summary>
        /// Single row that passes when the farm holds a solution named
        /// MLInstallationVars.solutionName2013 whose status is not Offline.
        /// </summary>
        public static DataTable MLStatisticSolution()
        {
            DataTable retval = GetEmptyInstallationDataTable();

            DataRow row = retval.NewRow();
            row[CommonStrings.InstallTblMain] = CommonStrings.InstallSolution;
            row = GetRowWithStatus(() =>
            {
                return CheckSolutionExist(MLInstallationVars.solutionName2013);
            }, row);
            
            retval.Rows.Add(row);
            return retval;
        }

        /// <summary>
        /// Passes only when the highest-numbered StatDatabase_ script in the setup folder equals
        /// the version stored on the statistics database. A file-system or SQL failure, including
        /// an absent version property, becomes Fail with the exception message through
        /// GetRowWithStatus.
        /// </summary>
        public static DataTable MLStatisticsDbVersion()
        {
            DataTable retval = GetEmptyInstallationDataTable();

            DataRow row = retval.NewRow();
            row[CommonStrings.InstallTblMain] = CommonStrings.InstallDbVersion;
            row = GetRowWithStatus(() =>
            {
                // Example: scripts StatDatabase_3 and StatDatabase_12 give 12. A database
                // MLSTVersion of 12 passes, while 11 fails.
                return GetLastSqlScriptVersion("StatDatabase_") == GetDbVersion(MLConfig.Local.StatDatabase.DatabaseConnectionString);
            }, row);

            retval.Rows.Add(row);
            return retval;
        }

        /// <summary>
        /// Runs every section in sequence and appends their rows, so each summary row stays
        /// directly above its own children. The total time is the sum of all remote pings, WMI
        /// queries and share reads across the sections.
        /// </summary>
        public static string ReportInstallationCheck()
        {
            DataTable reportTable = MLAssembliesMapilab();
            reportTable.Merge(MLAssembliesDevexpress());
            reportTable.Merge(MLConfigCheck());
            reportTable.Merge(MLStatisticSolution());
            reportTable.Merge(MLStatisticsDbVersion());
            reportTable.Merge(MLWebConfigs());
            reportTable.Merge(MLResources());
            reportTable.Merge(MLFeaturesDefinitions());
            reportTable.Merge(MLSitesFeatures());
            reportTable.Merge(MLWebServiceFeatures());
            reportTable.Merge(MLTimerJobs());

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Harepoint analytics installation info:");
            sb.Append(Helper.DataTableToFormattedString(reportTable));

            return sb.ToString();
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Returns true as soon as it finds an instance of the service that sits on the given
        /// server and is not Disabled.
        /// </summary>
        private static bool IsServiceInstanceInServer(SPServer server, SPService service)
        {
            bool retVal = false;
            foreach (SPServiceInstance currInst in service.Instances)
            {
                if (currInst.Server == server && currInst.Status != SPObjectStatus.Disabled)
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns table with installed web.config modifications
        /// </summary>
        private static DataTable MLWebConfigsHelper(string server, string webAppName, string path)
        {
            DataTable retval = GetEmptyInstallationDataTable();
            Dictionary<string, bool> wcmCheck;
            try
            {
                // A failure reading or parsing the remote web.config, or a duplicate entry in the
                // list, throws here. The catch then reports every expected modification as Fail
                // with that single message.
                wcmCheck = CheckWebconfig(server, path, MLInstallationVars.webConfigModifications2013);
            }
            catch (Exception ex)
            {
                foreach (string webConfigMod in MLInstallationVars.webConfigModifications2013)
                {
                    DataRow row = retval.NewRow();
                    row[CommonStrings.InstallTblMain] = CommonStrings.InstallWebConfig;
                    row[CommonStrings.InstallTblSub] = webConfigMod;
                    row[CommonStrings.InstallTblServer] = server;
                    row[CommonStrings.InstallTblWebApp] = webAppName;
                    row[CommonStrings.InstallTblStatus] = CommonStrings.InstallFail;
                    row[CommonStrings.InstallTblMessage] = ex.Message;
                    retval.Rows.Add(row);
                }

                return retval;
            }
            
            foreach (KeyValuePair<string, bool> webConfigCheck in wcmCheck)
            {
                DataRow row = retval.NewRow();
                row[CommonStrings.InstallTblMain] = CommonStrings.InstallWebConfig;
                row[CommonStrings.InstallTblSub] = webConfigCheck.Key;
                row[CommonStrings.InstallTblServer] = server;
                row[CommonStrings.InstallTblWebApp] = webAppName;
                // One row per checked XPath, passing when at least one matching node was found.
                row[CommonStrings.InstallTblStatus] = webConfigCheck.Value ? CommonStrings.InstallPass : CommonStrings.InstallFail;
                retval.Rows.Add(row);
            }

            return retval;
        }

        /// <summary>
        /// Returns table with checking of installed assemblies
        /// </summary>
        private static DataTable MLAssemblies(bool isMapilab)
        {
            // For each qualifying server, adds one Fail row if the ping fails. Otherwise it adds
            // one row per assembly path, passing when the file is found in any GAC folder on that
            // server. The Windows directory and bitness are read once per server through WMI
            // before the loop. If either WMI call throws, every assembly for that server is marked
            // Fail with the exception message.
            DataTable retval = GetEmptyInstallationDataTable();

            // Created before the loop but inserted only at the end, so IsFailExist does not count
            // it.
            DataRow overallRow = retval.NewRow();
            string mainName = isMapilab ? CommonStrings.InstallMapilabAssemblies : CommonStrings.InstallDevexpressAssemblies;
            overallRow[CommonStrings.InstallTblMain] = mainName;

            string[] assemblies = isMapilab ? MLInstallationVars.mlAssembliesPath2013 : MLInstallationVars.devExpAssembliesPath;
            foreach (SPServer server in SPFarm.Local.Servers)
            {
                if (server.Status == SPObjectStatus.Online && server.Role != SPServerRole.Invalid)
                {
                    // This ping sits outside the try, so the catch below handles exceptions only
                    // from the WMI and file checks.
                    if (!IsServerAvailable(server.Name))
                    {
                        DataRow row = retval.NewRow();
                        row = GetServerNotAvailableRow(mainName, CommonStrings.InstallAllAssemblies, server.Name, row);
                        retval.Rows.Add(row);
                        continue;
                    }

                    try
                    {
                        string serverWinDir = GetWindowsDirectoryWMI(server.Name);
                        bool is64bit = IsWindows64bit(server.Name);

                        foreach (string assPath in assemblies)
                        {
                            DataRow row = retval.NewRow();
                            row[CommonStrings.InstallTblMain] = mainName;
                            row[CommonStrings.InstallTblSub] = assPath;
                            row[CommonStrings.InstallTblServer] = server.Name;

                            row = GetRowWithStatus(() =>
                            {
                                return CheckAssemblyExist(server.Name, serverWinDir, assPath, is64bit);
                            }, row);

                            retval.Rows.Add(row);
                        }
                    }
                    catch (Exception ex)
                    {
                        foreach (string assPath in assemblies)
                        {
                            DataRow row = retval.NewRow();
                            row[CommonStrings.InstallTblMain] = mainName;
                            row[CommonStrings.InstallTblServer] = server.Name;
                            row[CommonStrings.InstallTblSub] = assPath;
                            row[CommonStrings.InstallTblStatus] = CommonStrings.InstallFail;
                            row[CommonStrings.InstallTblMessage] = ex.Message;
                            retval.Rows.Add(row);
                        }
                    }
                }
            }

            if (IsFailExist(retval))
            {
                overallRow[CommonStrings.InstallTblStatus] = CommonStrings.InstallFail;
            }
            else
            {
                overallRow[CommonStrings.InstallTblStatus] = CommonStrings.InstallPass;
            }

            retval.Rows.InsertAt(overallRow, 0);
            return retval;
        }

        /// <summary>
        /// Runs the check and writes Pass or Fail into the status column. An exception writes Fail
        /// plus ex.Message instead. The same row instance is modified and returned.
        /// </summary>
        private static DataRow GetRowWithStatus(RowChecker checker, DataRow row)
        {
            try
            {
                if (checker())
                {
                    row[CommonStrings.InstallTblStatus] = CommonStrings.InstallPass;
                }
                else
                {
                    row[CommonStrings.InstallTblStatus] = CommonStrings.InstallFail;
                }
            }
            catch (Exception ex)
            {
                row[CommonStrings.InstallTblStatus] = CommonStrings.InstallFail;
                row[CommonStrings.InstallTblMessage] = ex.Message;
            }

            return row;
        }

        /// <summary>
        /// Builds one row per feature for a single web service, labelled with serviceName. It adds
        /// no summary row, because MLWebServiceFeatures adds one covering both services.
        /// </summary>
        private static DataTable MLWebServiceFeatureByService(SPWebService service, string serviceName, string[] features)
        {
            DataTable retval = GetEmptyInstallationDataTable();

            foreach (string featureName in features)
            {
                DataRow row = retval.NewRow();
                row[CommonStrings.InstallTblMain] = serviceName;
                row[CommonStrings.InstallTblSub] = featureName;

                row = GetRowWithStatus(() =>
                {
                    return CheckWebServiceFeatures(service, featureName);
                }, row);

                retval.Rows.Add(row);
            }

            return retval;
        }

        /// <summary>
        /// Fills fields for row of server that not available in Ping test
        /// </summary>
        private static DataRow GetServerNotAvailableRow(string mainPart, string subPart, string server, DataRow row)
        {
            // Used whenever the ping fails, so a single row stands for all items of the section on
            // that server instead of one row per item.
            row[CommonStrings.InstallTblMain] = mainPart;
            row[CommonStrings.InstallTblSub] = subPart;
            row[CommonStrings.InstallTblServer] = server;
            row[CommonStrings.InstallTblStatus] = CommonStrings.InstallFail;
            row[CommonStrings.InstallTblMessage] = CommonStrings.InstallServerUnavailable;
            return row;
        }

        /// <summary>
        /// Scans the version-15 setup folder MAPILab\SQL for files starting with scriptPrefix and
        /// returns the largest numeric suffix. The suffix is everything after the first underscore
        /// of the file name without extension, so StatDatabase_12.sql gives 12. Suffixes that do
        /// not parse count as 0, and an empty folder returns 0.
        /// </summary>
        private static int GetLastSqlScriptVersion(string scriptPrefix)
        {
            string scriptsDirectory = SPUtility.GetVersionedGenericSetupPath(@"MAPILab\SQL", 15);
            int lastVersion = 0;

            // A missing directory makes GetFiles throw, which the caller's GetRowWithStatus
            // reports as Fail.
            foreach (string scriptFile in Directory.GetFiles(scriptsDirectory, string.Format("{0}*", scriptPrefix)))
            {
                string scriptFileName = Path.GetFileNameWithoutExtension(scriptFile);
                string version = scriptFileName.Substring(scriptFileName.IndexOf('_') + 1);

                int versInt = 0;
                int.TryParse(version, out versInt);
                if (versInt > lastVersion)
                {
                    lastVersion = versInt;
                }
            }

            return lastVersion;
        }

        /// <summary>
        /// Reads the database-level extended property MLSTVersion (class 0, major_id and minor_id
        /// 0) as an int. The connection is opened inside the using blocks, so both command and
        /// connection are disposed even if the query throws.
        /// </summary>
        private static int GetDbVersion(string connectionString)
        {
            const string queryVersionScript =
                    @"SELECT
                                CAST(p.value as int) as Version
                            FROM sys.extended_properties AS p
                            WHERE (p.major_id=0 AND p.minor_id=0 AND p.class=0)
                                   AND (p.name=N'MLSTVersion')";
            int retVal = 0;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    connection.Open();

                    command.CommandText = queryVersionScript;
                    command.CommandType = CommandType.Text;


                    // ExecuteScalar returns the first column of the first row. When the property
                    // is absent it returns null, and this unboxing cast then throws, which the
                    // caller turns into a Fail row.
                    retVal = (int)command.ExecuteScalar();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Matches the name case-insensitively and returns at the first match: false when that
        /// solution is Offline, true for any other status. No match returns false.
        /// </summary>
        private static bool CheckSolutionExist(string solutionName)
        {
            bool isFound = false;
            foreach (SPSolution sol in SPFarm.Local.Solutions)
            {
                if (sol.Name.Equals(solutionName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (sol.Status == SPObjectStatus.Offline)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return isFound;
        }

        /// <summary>
        /// Compares each row's status text with the Fail constant and stops at the first match.
        /// Callers run it before inserting their summary row, so only child rows are examined.
        /// </summary>
        private static bool IsFailExist(DataTable table)
        {
            bool isFailFoundRow = false;
            foreach (DataRow row in table.Rows)
            {
                if (row[CommonStrings.InstallTblStatus].ToString() == CommonStrings.InstallFail)
                {
                    isFailFoundRow = true;
                    break;
                }
            }
            return isFailFoundRow; 
        }

        /// <summary>
        /// Probes GAC folders under the remote Windows directory for assPath, which is treated as a
        /// path relative to a GAC root. The two 64-bit folders are added only when is64bit is true.
        /// Returns true at the first folder where the file exists through the administrative share.
        /// </summary>
        private static bool CheckAssemblyExist(string machineName, string winDir, string assPath, bool is64bit)
        {
            List<string> possibleGacDirs = new List<string>();
            possibleGacDirs.Add(@"assembly\\GAC_MSIL");
            possibleGacDirs.Add(@"assembly\\GAC");
            possibleGacDirs.Add(@"assembly\\GAC_32");
            possibleGacDirs.Add(@"Microsoft.NET\assembly\GAC_MSIL");
            possibleGacDirs.Add(@"Microsoft.NET\assembly\GAC_32");
            if (is64bit)
            {
                possibleGacDirs.Add(@"Microsoft.NET\assembly\GAC_64");
                possibleGacDirs.Add(@"assembly\\GAC_64");
            }

            bool retVal = false;
            foreach (string gacDir in possibleGacDirs)
            {
                // Example: winDir C:\Windows, gacDir Microsoft.NET\assembly\GAC_MSIL and assPath
                // A\A.dll combine to C:\Windows\Microsoft.NET\assembly\GAC_MSIL\A\A.dll.
                string fullAssPath = Path.Combine(winDir, gacDir);
                fullAssPath = Path.Combine(fullAssPath, assPath);
                
                if (CheckFileExist(machineName, fullAssPath))
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Any exception from GetChild is swallowed and reported as not found, so this check never
        /// produces an error message.
        /// </summary>
        private static bool CheckMLConfig()
        {
            try
            {
                return SPFarm.Local.GetChild<MLConfig>() != null;
            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// Opens the site by ID and returns true when any activated site feature's definition has
        /// the given display name. The site is disposed on exit.
        /// </summary>
        private static bool CheckSiteFeatureActivated(Guid siteGuid, string featureName)
        {
            bool isFound = false;
            using (SPSite site = new SPSite(siteGuid))
            {
                foreach (SPFeature feature in site.Features)
                {
                    if (feature.Definition.DisplayName == featureName)
                    {
                        isFound = true;
                        break;
                    }
                }
            }
            
            return isFound;
        }

        /// <summary>
        /// Looks up a feature definition installed in the farm by display name only; activation is
        /// not checked here.
        /// </summary>
        private static bool CheckFeatureDefinitions(SPFarm farm, string featureName)
        {
            bool isFound = false;
            foreach (SPFeatureDefinition spFeature in farm.FeatureDefinitions)
            {
                if (spFeature.DisplayName == featureName)
                {
                    isFound = true;
                    break;
                }
            }

            return isFound;
        }

        /// <summary>
        /// Returns true when a feature activated on the web service has a definition with this
        /// display name.
        /// </summary>
        private static bool CheckWebServiceFeatures(SPWebService service, string featureName)
        {
            bool isFound = false;
            foreach (SPFeature feature in service.Features)
            {
                if (feature.Definition.DisplayName == featureName)
                {
                    isFound = true;
                    break;
                }
            }

            return isFound;
        }

        /// <summary>
        /// Reads web.config through the administrative share and evaluates each entry of
        /// webConfigModifications as an XPath. An entry maps to true when it selects at least one
        /// node. The file is opened read-only while allowing other readers. A missing file, invalid
        /// XML, an invalid XPath or a duplicate entry throws, and MLWebConfigsHelper turns that
        /// into Fail rows.
        /// </summary>
        private static Dictionary<string, bool> CheckWebconfig(string machineName, string webAppPath, string[] webConfigModifications)
        {
            Dictionary<string, bool> retval = new Dictionary<string, bool>();
            string webConfigPathRemote = Path.Combine(GetRemotePath(machineName, webAppPath), "web.config");

            XmlDocument doc = new XmlDocument();
            using (StreamReader reader = new StreamReader(new FileStream(webConfigPathRemote, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                doc.Load(reader);
                foreach (string wcm in webConfigModifications)
                {
                    if (doc.SelectSingleNode(wcm) == null)
                    {
                        retval.Add(wcm, false);
                    }
                    else
                    {
                        retval.Add(wcm, true);
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Try to ping machine
        /// </summary>
        private static bool IsServerAvailable(string machineName)
        {
            // Sends one ping with a 10-second timeout. A non-Success reply or a PingException
            // yields false, so unreachable or unresolvable names count as unavailable.
            bool retVal = false;
            using Ping ping = new Ping();
            try
            {
                retVal = ping.Send(machineName, 10000).Status == IPStatus.Success;
            }
            catch (PingException)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Checks existence through the administrative share. File.Exists returns false rather than
        /// throwing when the share is unreachable or access is denied.
        /// </summary>
        private static bool CheckFileExist(string machineName, string filePath)
        {
            string fullPath = GetRemotePath(machineName, filePath);
            return File.Exists(fullPath);
        }

        /// <summary>
        /// Returns path to the file through Administrative shares
        /// </summary>
        /// <param name="machineName">Server that contains this file</param>
        /// <param name="path">Path on remote machine</param>
        /// <returns></returns>
        private static string GetRemotePath(string machineName, string path)
        {
            // Example: machine web01 and path C:\inetpub\site give \\web01\C$\inetpub\site. Every
            // colon is replaced, so the path is expected to contain only the drive colon.
            return string.Format(@"\\{0}\{1}", machineName, path.Replace(':', '$'));
        }

        /// <summary>
        /// Connects to root\cimv2 on the server and reads windowsdirectory from
        /// Win32_OperatingSystem. If several objects come back, the last one wins; if none come
        /// back, the result is the empty string. Connect throws when WMI is unreachable, and
        /// MLAssemblies reports that for each assembly.
        /// </summary>
        private static string GetWindowsDirectoryWMI(string machineName)
        {
            string scopeString = string.Format(@"\\{0}\root\cimv2", machineName);
            string queryString = @"SELECT windowsdirectory FROM Win32_OperatingSystem";

            var managementScope = new ManagementScope(scopeString);
            managementScope.Connect();

            ObjectQuery oquery = new ObjectQuery(queryString);
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher(managementScope, oquery);
            using ManagementObjectCollection items = searcher.Get();

            string winDir = string.Empty;
            foreach (ManagementObject item in items)
            {
                winDir = item["windowsdirectory"].ToString();
            }

            return winDir;
        }

        /// <summary>
        /// Returns true when the OS major version is 6 or more and OSArchitecture contains 64.
        /// Because of the &amp;&amp; short circuit, OSArchitecture is read only after the version
        /// test passes.
        /// </summary>
        private static bool IsWindows64bit(string machineName)
        {
            string scopeString = string.Format(@"\\{0}\root\cimv2", machineName);
            string queryString = @"SELECT * FROM Win32_OperatingSystem";

            var managementScope = new ManagementScope(scopeString);
            managementScope.Connect();

            ObjectQuery oquery = new ObjectQuery(queryString);
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher(managementScope, oquery);
            using ManagementObjectCollection items = searcher.Get();

            bool retVal = false;
            foreach (ManagementObject item in items)
            {
                // Example: Version 6.3.9600 splits to major 6, and with OSArchitecture 64-bit the
                // result is true. Version 5.2.3790 stops at the first test and gives false.
                if (int.Parse(item["Version"].ToString().Split('.')[0]) >= 6 && item["OSArchitecture"].ToString().IndexOf("64") >= 0)
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }
        #endregion
    }
}
