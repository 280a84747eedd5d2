/*
 * Runs the form's slow SharePoint and database queries on BackgroundWorker threads and puts their
 * results into the form's controls. Each operation is a pair of handlers. A DoWork handler uses
 * only its argument and static query helpers. A RunWorkerCompleted handler runs on the form's
 * thread, shows any error in a message box, fills a grid, checked list or file, and turns off the
 * matching loading indicator. The Update methods read control values on the form's thread, pass
 * them as the worker argument and switch the indicator on. After a remove or retract, the
 * completion reloads the data through the matching Update method, and a successful feature apply
 * reloads the site list with the sites that refused access flagged.
 */
using MAPILab.SharePoint.CleanMissingDependencies.ItemReferences;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace DradeNo
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Starts four independent workers for blocked reports, data type permissions, other
        /// permissions and global filters. They may finish in any order, and each of the four
        /// completions calls DeactivatePoliciesLoading on both the error and the success path.
        /// Completions are delivered through the form's message loop, so none can run before this
        /// method returns, even though the indicator is switched on after the starts.
        /// </summary>
        private void UpdatePermissions()
        {
            BackgroundWorker reports = new BackgroundWorker();
            reports.DoWork += reports_DoWork;
            reports.RunWorkerCompleted += reports_RunWorkerCompleted;
            reports.RunWorkerAsync();

            BackgroundWorker datatypesPerm = new BackgroundWorker();
            datatypesPerm.DoWork += datatypesPerm_DoWork;
            datatypesPerm.RunWorkerCompleted += datatypesPerm_RunWorkerCompleted;
            datatypesPerm.RunWorkerAsync();

            BackgroundWorker otherPerm = new BackgroundWorker();
            otherPerm.DoWork += otherPerm_DoWork;
            otherPerm.RunWorkerCompleted += otherPerm_RunWorkerCompleted;
            otherPerm.RunWorkerAsync();

            BackgroundWorker GlobalFilters = new BackgroundWorker();
            GlobalFilters.DoWork += GlobalFilters_DoWork;
            GlobalFilters.RunWorkerCompleted += GlobalFilters_RunWorkerCompleted;
            GlobalFilters.RunWorkerAsync();

            this.ActivatePoliciesLoading();
        }

        /// <summary>
        /// The two radio buttons stay disabled while the query runs.
        /// webModifications_RunWorkerCompleted re-enables them as its first step, so they come back
        /// on both the error and the success path.
        /// </summary>
        private void UpdateWebConfigModifications()
        {
            BackgroundWorker webModifications = new BackgroundWorker();
            this.manualWcRb.Enabled = false;
            this.GlobalWcRb.Enabled = false;
            webModifications.DoWork += webModifications_DoWork;
            webModifications.RunWorkerCompleted += webModifications_RunWorkerCompleted;
            webModifications.RunWorkerAsync();
            this.ActivateWebConfModsLoading();
        }

        private void UpdateMissingFeatures()
        {
            // Cleared here because the completion handler only appends items; without this, a
            // second analysis would show every entry twice.
            missingFeauteresChkLstBx.Items.Clear();
            BackgroundWorker analyzeMissingFeatures = new BackgroundWorker();
            analyzeMissingFeatures.DoWork += analyzeMissingFeatures_DoWork;
            analyzeMissingFeatures.RunWorkerCompleted += analyzeMissingFeatures_RunWorkerCompleted;
            // The selected database name is read here and passed as the worker argument because
            // DoWork runs off the form's thread and must not touch controls. A null selection
            // throws NullReferenceException before the worker starts.
            analyzeMissingFeatures.RunWorkerAsync(databaseCmbBx.SelectedItem.ToString());
            this.ActivateMissingLoading();
        }

        private void UpdateMissingWebParts()
        {
            // Same clear-then-append rule as the features list: the completion handler only adds
            // items.
            missingWebpartsChkLstBx.Items.Clear();
            BackgroundWorker analyzeMissingWebParts = new BackgroundWorker();
            analyzeMissingWebParts.DoWork += analyzeMissingWebParts_DoWork;
            analyzeMissingWebParts.RunWorkerCompleted += analyzeMissingWebParts_RunWorkerCompleted;
            analyzeMissingWebParts.RunWorkerAsync(databaseCmbBx.SelectedItem.ToString());
            this.ActivateMissingLoading();

        }

        /// <summary>
        /// A null list means no site is flagged. applySiteFeat_RunWorkerCompleted passes the sites
        /// that threw UnauthorizedAccessException, so the refreshed list can mark them.
        /// </summary>
        private void UpdateSitesAndFeaturesChkBxLst(List<Guid> unauthorizedSites = null)
        {
            this.ActivateSiteCollectionLoading();
            BackgroundWorker sitesAndFeat = new BackgroundWorker();
            sitesAndFeat.DoWork += sitesAndFeat_DoWork;
            sitesAndFeat.RunWorkerCompleted += sitesAndFeat_RunWorkerCompleted;
            sitesAndFeat.RunWorkerAsync(unauthorizedSites);
        }

        private void bgWorker_ulsLog_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // If DoWork threw, reading e.Result would rethrow the error, so this path returns
            // before touching it; the button and the indicator are restored on both paths.
            if (e.Error != null)
            {
                this.GetLogBtn.Enabled = true;
                this.DeactivateUlsLoading();
                // e.Error.ToString() shows the exception type, message and stack trace, not just
                // the message.
                MessageBox.Show(string.Format("There was an error while retrieving log records.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
                return;
            }

            this.GetLogBtn.Enabled = true;
            if (!e.Cancelled)
            {
                this.ulsLogDataGridView.DataSource = (DataTable)e.Result;
            }
            Helper.AutoresizeDataGridView(ulsLogDataGridView);
            this.DeactivateUlsLoading();
        }

        private void bgWorker_ulsLog_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument list must hold, in this order, the start time, the end time and an
            // MLULSLogsInfo.MsgLevel. A shorter list or a wrong type throws here, and the
            // exception reaches the completion handler as e.Error.
            List<object> arguments = (List<object>)e.Argument;

            e.Result = MLULSLogsInfo.GetULSLogs((DateTime)arguments[0], (DateTime)arguments[1], (MLULSLogsInfo.MsgLevel)arguments[2]);
        }

        /// <summary>
        /// All rows reach the form through ReportProgress while DoWork runs, so completion only
        /// reports an error and stops the indicator.
        /// </summary>
        private void bg_overallGrid_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.DeactivateGeneralLoading();
                MessageBox.Show(string.Format("There was an error while retrieving general information.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
                return;
            }
            this.DeactivateGeneralLoading();
        }

        private void bg_overallGrid_DoWork(object sender, DoWorkEventArgs e)
        {
            // sender is the worker that raised DoWork and is used to push each row as soon as it
            // is fetched. ReportProgress throws InvalidOperationException unless that worker has
            // WorkerReportsProgress set.
            BackgroundWorker bw = (BackgroundWorker)sender;
            int pos = 0;
            // pos grows by 7 before each report, so rows arrive with progress values 7, 14, 21 and
            // so on. Each UserState is a label/value pair, and a property that throws stops all
            // the rows after it.
            int step = 7;
            KeyValuePair<string, string> info = new KeyValuePair<string, string>(CommonStrings.GnrlInfInstallVersion, MLStatisticsInfo.InstallVersion);
            pos += step;
            bw.ReportProgress(pos, info);
            // In a custom format string the slashes become the current culture's date separator,
            // and HH gives a 24-hour clock.
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfTimestamp, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfStatDbServer, MLStatisticsInfo.StatDbServer);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfStatDbName, MLStatisticsInfo.StatDbName);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.DbVersion, MLStatisticsInfo.DatabaseVersion);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfQueueDbServer, MLStatisticsInfo.QueueDbServer);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfQueueDbName, MLStatisticsInfo.QueueDbName);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfQueueRecCount, MLStatisticsInfo.QueueDbRecordsCount);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfStatHitsRecCount, MLStatisticsInfo.HitsRecordsCount);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfOldQueueRec, MLStatisticsInfo.FirstQueueRecord);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfNewQueueRec, MLStatisticsInfo.LastQueueRecord);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfOldHitRec, MLStatisticsInfo.FirstHitsRecord);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfNewHitRec, MLStatisticsInfo.LastHitsRecord);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfOldPageviewsRec, MLStatisticsInfo.FirstPageviewsRecord);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfNewPageviewsRec, MLStatisticsInfo.LastPageviewsRecord);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfOldDocPopularityRec, MLStatisticsInfo.FirstDocPopularityRecord);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfNewDocPopularityRec, MLStatisticsInfo.LastDocPopularityRecord);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfOldListItemsPopularityRec, MLStatisticsInfo.FirstListItemsPopularity);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfNewListItemsPopularityRec, MLStatisticsInfo.LastListItemsPopularity);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfServerCount, MLStatisticsInfo.ServersCount);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfServers, MLStatisticsInfo.Servers);
            pos += step;
            bw.ReportProgress(pos, info);
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfLicStatus, MLStatisticsInfo.LicenseStatus);
            pos += step;
            bw.ReportProgress(pos, info);
            // The disabled timer instances are joined with "; ", so two entries give "first;
            // second"; an empty list shows "-".
            List<string> disabled = MLJobsInfo.GetDisabledTimerInstances();
            info = new KeyValuePair<string, string>(CommonStrings.GnrlInfDisabledTimer, disabled.Count > 0 ? string.Join("; ", disabled.ToArray()) : "-");
            pos += step;
            bw.ReportProgress(pos, info);
        }

        /// <summary>
        /// The four policy completions share one shape: on error, stop the indicator and show the
        /// message; otherwise bind the result and then stop the indicator.
        /// </summary>
        private void reports_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.DeactivatePoliciesLoading();
                MessageBox.Show(string.Format("There was an error while retrieving blocked reports.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
                return;
            }

            if (!e.Cancelled)
            {
                disabledReports.DataSource = (List<string>)e.Result;
            }

            this.DeactivatePoliciesLoading();
        }

        private void reports_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = MLPoliciesInfo.GetBlockedReports();
        }

        private void datatypesPerm_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.DeactivatePoliciesLoading();
                MessageBox.Show(string.Format("There was an error while retrieving blocked data types.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
                return;
            }

            if (!e.Cancelled)
            {
                Dictionary<string, bool> secPol = (Dictionary<string, bool>)e.Result;
                // Cleared before refilling so repeated loads do not duplicate entries. Each key
                // becomes an item whose checked state is its dictionary value, in the dictionary's
                // enumeration order.
                dataTypesPermissions.Items.Clear();

                foreach (string key in secPol.Keys)
                {
                    dataTypesPermissions.Items.Add(key, secPol[key]);
                }
            }
            this.DeactivatePoliciesLoading();
        }

        private void datatypesPerm_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = MLPoliciesInfo.GetSecurityPolicies();
        }

        private void otherPerm_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.DeactivatePoliciesLoading();
                MessageBox.Show(string.Format("There was an error while retrieving permission settings.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
                return;
            }

            if (!e.Cancelled)
            {
                othersPermissionsDataGridView.DataSource = (DataTable)e.Result;
            }

            this.DeactivatePoliciesLoading();
        }

        private void otherPerm_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = MLPoliciesInfo.GetOtherPolicies();
        }

        private void GlobalFilters_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.DeactivatePoliciesLoading();
                MessageBox.Show(string.Format("There was an error while retrieving global filters.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
                return;
            }

            if (!e.Cancelled)
            {
                this.globalFiltersGrd.DataSource = (DataTable)e.Result;
            }

            this.DeactivatePoliciesLoading();
        }

        private void GlobalFilters_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = MLPoliciesInfo.GetGlobalFiltersForForm();
        }

        /// <summary>
        /// On error, the list and savedSiteColList keep their previous contents; only a successful
        /// load replaces both.
        /// </summary>
        private void sitesAndFeat_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(string.Format("There was an error while retrieving sites and features list.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
            }
            else
            {
                List<SiteFeatureStatus> siteList = (List<SiteFeatureStatus>)e.Result;
                sitesAndFeatureChkBxLst.Items.Clear();

                foreach (SiteFeatureStatus site in siteList)
                {
                    // Each SiteFeatureStatus object itself is the item, checked when HasFeature is
                    // true.
                    sitesAndFeatureChkBxLst.Items.Add(site, site.HasFeature);
                }
                // Keeps the same list object that was just bound, including any SetUnauthorized
                // marks made in DoWork.
                savedSiteColList = siteList;
            }
            this.DeactivateSiteCollectionLoading();
        }

        private void sitesAndFeat_DoWork(object sender, DoWorkEventArgs e)
        {
            List<Guid> unauthorizedSites = (List<Guid>)e.Argument;
            // A null argument becomes an empty list so the Contains check below works when no
            // sites are flagged.
            if (unauthorizedSites == null)
            {
                unauthorizedSites = new List<Guid>();
            }

            List<SiteFeatureStatus> siteList = MLStatisticsInfo.GetSitesCollectionFeature();

            // Each site whose SiteId is in the flagged list is marked before the list reaches the
            // form's thread. Example: flagged {s2} with sites s1, s2 and s3 marks only s2.
            foreach (SiteFeatureStatus site in siteList)
            {
                if (unauthorizedSites.Contains(site.SiteId))
                {
                    site.SetUnauthorized();
                }
            }
            e.Result = siteList;
        }

        /// <summary>
        /// Shares the timer-jobs loading indicator with history_RunWorkerCompleted. Only a
        /// successful run replaces the grid data, and the indicator is cleared on every path.
        /// </summary>
        private void jobs_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(string.Format("There was an error while retrieving timer jobs.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
            }
            else if (!e.Cancelled)
            {
                this.UpdateDataGridViewDataSource(jobsDtGrdVw, (DataTable)e.Result);
            }
            this.DeactivateTimerJobsLoading();
        }

        private void jobs_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = MLJobsInfo.GetJobsInfoDataTable();
        }

        private void webModifications_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.manualWcRb.Enabled = true;
            this.GlobalWcRb.Enabled = true;
            if (e.Error != null)
            {
                this.DeactivateWebConfModsLoading();
                MessageBox.Show(string.Format("There was an error while retrieving web.config modifications.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
                return;
            }

            if (!e.Cancelled)
            {
                this.UpdateDataGridViewDataSource(webConfigModifications, (DataTable)e.Result);
            }
            Helper.AutoresizeDataGridView(webConfigModifications);
            this.DeactivateWebConfModsLoading();
        }

        private void webModifications_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = MLWebModificationsInfo.GetWebModsDataTable();
        }

        /// <summary>
        /// The history window is created only after a successful run and is shown before its grid
        /// is bound.
        /// </summary>
        private void history_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.DeactivateTimerJobsLoading();
                MessageBox.Show(string.Format("There was an error while retrieving timer job's history.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
                return;
            }
            DataTable resultTable = (DataTable)e.Result;
            JobHistoryForm jhf = new JobHistoryForm();
            jhf.Show();
            jhf.HistroryGrid.DataSource = resultTable;
            // Sorts by the start time column, newest first.
            jhf.HistroryGrid.Sort(jhf.HistroryGrid.Columns[CommonStrings.JobsTblStartTime], ListSortDirection.Descending);
            this.DeactivateTimerJobsLoading();
        }

        private void history_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument is a list of timer job titles. Each title is resolved to a job
            // definition, and its history table is merged into one result.
            List<string> timerJobTitles = (List<string>)e.Argument;
            DataTable resultTable = new DataTable("Jobs Histories");
            foreach (string timerJobTitle in timerJobTitles)
            {
                // Merging into the empty table adds the incoming columns as needed, so two titles
                // give one table holding both jobs' rows.
                resultTable.Merge(MLJobsInfo.GetJobHistory(MLJobsInfo.GetJobDefByTitle(timerJobTitle)));
            }
            e.Result = resultTable;
        }

        private void analyzeMissingFeatures_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Only the exception message is shown here, with the form's caption as the title.
                MessageBox.Show(string.Format("SQL Server error \n{0}", e.Error.Message), this.Text);
            }
            else
            {
                // The foreach casts each object in the result to CheckedListItemFeatureReference.
                // Items are added unchecked, so nothing is marked for removal until the user picks
                // it.
                foreach (CheckedListItemFeatureReference item in (List<Object>)e.Result)
                {
                    missingFeauteresChkLstBx.Items.Add(item, false);
                }
            }
            this.DeactivateMissingLoading();
        }

        private void analyzeMissingFeatures_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument is either CommonStrings.All, which keeps every database, or one name
            // compared with ==, a case-sensitive ordinal match. A name that matches no database
            // gives an empty result and an empty list.
            String selectedDbs = e.Argument.ToString();
            List<SPContentDatabase> dbs = MLMissingObjectsInfo.GetDatabases();
            List<SPContentDatabase> listOfDBs;
            if (selectedDbs == CommonStrings.All)
            {
                listOfDBs = dbs;
            }
            else
            {
                listOfDBs = (from d in dbs where d.Name == selectedDbs select d).ToList();
            }
            List<Object> result = new List<object>();
            foreach (SPContentDatabase database in listOfDBs)
            {
                foreach (var feature in MLMissingObjectsInfo.GetMissingFeatures(database))
                {
                    // Only the Value of each entry is kept. The database id and its web
                    // application id travel with it so that removal can find the database again.
                    CheckedListItemFeatureReference item = new CheckedListItemFeatureReference(feature.Value, database.Id, database.WebApplication.Id);
                    result.Add(item);
                }
            }

            e.Result = result;
        }

        private void analyzeMissingWebParts_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(string.Format("SQL Server error \n{0}", e.Error.Message), this.Text);
            }
            else
            {
                // Same cast-and-append-unchecked rule as the features list.
                foreach (CheckedListItemWebPartReference item in (List<Object>)e.Result)
                {
                    missingWebpartsChkLstBx.Items.Add(item, false);
                }
            }
            this.DeactivateMissingLoading();
        }

        private void analyzeMissingWebParts_DoWork(object sender, DoWorkEventArgs e)
        {
            // Same database selection rule as analyzeMissingFeatures_DoWork; an unmatched name
            // gives an empty list.
            String selectedDbs = e.Argument.ToString();
            List<SPContentDatabase> dbs = MLMissingObjectsInfo.GetDatabases();
            List<SPContentDatabase> listOfDBs;
            if (selectedDbs == CommonStrings.All)
            {
                listOfDBs = dbs;
            }
            else
            {
                listOfDBs = (from d in dbs where d.Name == selectedDbs select d).ToList();
            }
            List<Object> result = new List<object>();
            foreach (SPContentDatabase database in listOfDBs)
            {
                foreach (var webPart in MLMissingObjectsInfo.GetMissingWebParts(database))
                {
                    // Each web part keeps its database id and web application id so removal can
                    // route it back.
                    CheckedListItemWebPartReference item = new CheckedListItemWebPartReference(webPart.Value, database.Id, database.WebApplication.Id);
                    result.Add(item);
                }
            }

            e.Result = result;
        }

        /// <summary>
        /// The button and the indicator are restored before the reload. UpdateMissingFeatures then
        /// clears the list and runs a new analysis even after an error, so the list shows what is
        /// still missing for the same selected database.
        /// </summary>
        private void removeMissingFeat_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            removeMissingFeauteres.Enabled = true;
            this.DeactivateMissingLoading();
            if (e.Error != null)
            {
                MessageBox.Show(string.Format("There was an error while removing missing features.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
            }
            UpdateMissingFeatures();
        }

        private void removeMissingFeat_DoWork(object sender, DoWorkEventArgs e)
        {
            // Selected items are grouped by database id and then by feature id. Example: A and B
            // in db1 and C in db2 give {db1: {A, B}, db2: {C}}, which leads to two removal calls.
            List<CheckedListItemFeatureReference> features = (List<CheckedListItemFeatureReference>)e.Argument;
            Dictionary<Guid, Dictionary<Guid, FeatureReference>> dictFeatures
                = new Dictionary<Guid, Dictionary<Guid, FeatureReference>>();

            foreach (CheckedListItemFeatureReference feat in features)
            {
                if (!dictFeatures.Keys.Contains(feat.DataBaseId))
                {
                    dictFeatures.Add(feat.DataBaseId, new Dictionary<Guid, FeatureReference>());
                }
                // Dictionary.Add throws ArgumentException when the same feature id is selected
                // twice for one database. That fails the whole run before anything is removed.
                dictFeatures[feat.DataBaseId].Add(feat.featureReference.m_id, feat.featureReference);
            }
            List<SPContentDatabase> dbs = MLMissingObjectsInfo.GetDatabases();
            // Walks the current databases rather than the grouped keys, so a group whose database
            // is no longer returned is skipped without error.
            foreach (SPContentDatabase db in dbs)
            {
                if (dictFeatures.Keys.Contains(db.Id))
                {
                    MLMissingObjectsInfo.RemoveMissingFeatures(db, dictFeatures[db.Id]);
                }
            }

        }

        private void removeMissingWebParts_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Same restore-then-reload order as the features removal, so the web part list is
            // rebuilt even after an error.
            removeMissingWebparts.Enabled = true;
            this.DeactivateMissingLoading();
            if (e.Error != null)
            {
                MessageBox.Show(string.Format("There was an error while removing missing web parts.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
            }
            UpdateMissingWebParts();
        }

        private void removeMissingWebParts_DoWork(object sender, DoWorkEventArgs e)
        {
            // Grouped by database id and then by web part id, with the same duplicate-id
            // ArgumentException and skip-unknown-database rules as removeMissingFeat_DoWork.
            List<CheckedListItemWebPartReference> webParts = (List<CheckedListItemWebPartReference>)e.Argument;
            Dictionary<Guid, Dictionary<Guid, WebPartReference>> dictWebParts = new Dictionary<Guid, Dictionary<Guid, WebPartReference>>();

            foreach (CheckedListItemWebPartReference webPart in webParts)
            {
                if (!dictWebParts.Keys.Contains(webPart.DataBaseId))
                {
                    dictWebParts.Add(webPart.DataBaseId, new Dictionary<Guid, WebPartReference>());
                }
                dictWebParts[webPart.DataBaseId].Add(webPart.webPartReference.m_id, webPart.webPartReference);
            }
            List<SPContentDatabase> dbs = MLMissingObjectsInfo.GetDatabases();
            foreach (SPContentDatabase db in dbs)
            {
                if (dictWebParts.Keys.Contains(db.Id))
                {
                    MLMissingObjectsInfo.RemoveMissingWebparts(db, dictWebParts[db.Id]);
                }
            }
        }

        private void applySiteFeat_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error, the button and the indicator are restored and the site list is not
            // reloaded.
            if (e.Error != null)
            {
                applyFeatures.Enabled = true;
                this.DeactivateSiteCollectionLoading();
                MessageBox.Show(string.Format("There was an error while activating feature.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
                return;
            }
            applyFeatures.Enabled = true;
            // Sites that refused access are handed to the reload so they can be marked there.
            List<Guid> unauthorizedSites = (List<Guid>)e.Result;
            this.DeactivateSiteCollectionLoading();
            this.UpdateSitesAndFeaturesChkBxLst(unauthorizedSites);
        }

        private void applySiteFeat_DoWork(object sender, DoWorkEventArgs e)
        {
            List<Guid> unauthorizedSites = new List<Guid>();
            // The argument maps each site id to the wanted state: true activates the feature and
            // false deactivates it.
            Dictionary<Guid, bool> newSiteCols = (Dictionary<Guid, bool>)e.Argument;

            foreach (Guid key in newSiteCols.Keys)
            {
                // Only UnauthorizedAccessException is caught for each site, so the loop moves on
                // to the next one. Any other exception ends the run and reaches the completion as
                // e.Error, leaving later sites untouched. Example: {s1: true, s2: false} where s2
                // refuses gives the result [s2].
                try
                {
                    if (newSiteCols[key])
                    {
                        MLStatisticsInfo.ActivateFeature(key);
                    }
                    else
                    {
                        MLStatisticsInfo.DeactivateFeature(key);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    unauthorizedSites.Add(key);
                }
            }
            e.Result = unauthorizedSites;
        }

        private void reportWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // e.Error is formatted through {0}, which uses its ToString, including the stack
                // trace.
                MessageBox.Show(string.Format("There was an error while generating the report.\n {0}", e.Error), InterfaceStrings.MainFormTitle);
                return;
            }
            this.DeactivateReportLoading();            
            string report = (string)e.Result;
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.Filter = "Text files (*.txt)|*.txt";

            // Cancelling the dialog discards the generated report without writing anything.
            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                // The false argument opens the file for overwrite rather than append, and
                // WriteLine adds a line break after the report.
                using (StreamWriter outputFile = new StreamWriter(saveFile.FileName, false))
                {
                    outputFile.WriteLine(report);
                }
                MessageBox.Show(string.Format(InterfaceStrings.SavedReportFileMsg, saveFile.FileName), this.Text);
            }
        }

        private void reportWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = (BackgroundWorker)sender;
            // The argument must contain every ReportPart key tested below; a missing key throws
            // KeyNotFoundException, and nothing is returned.
            Dictionary<ReportPart, bool> selected = (Dictionary<ReportPart, bool>)e.Argument;
            StringBuilder sb = new StringBuilder();
            // Sections are appended in this fixed order, each followed by a newline. Each section
            // has a fixed progress value from 10 to 80, so sections that are not selected leave
            // gaps in the progress.
            if (selected[ReportPart.General])
            {
                bw.ReportProgress(10, InterfaceStrings.GeneralInfoTb);
                sb.Append(MLStatisticsInfo.ReportOverallInformation());
                sb.Append(Environment.NewLine);
            }
            if (selected[ReportPart.Jobs])
            {
                bw.ReportProgress(20, InterfaceStrings.TimerJobsTb);
                sb.Append(MLJobsInfo.ReportJobsInfo());
                sb.Append(Environment.NewLine);
            }
            if (selected[ReportPart.Policies])
            {
                bw.ReportProgress(30, InterfaceStrings.PoliciesTb);
                sb.Append(MLPoliciesInfo.ReportPoliciesInfo());
                sb.Append(Environment.NewLine);
                // The policies section writes two blocks, policies and then filters, each ending
                // with its own newline.
                sb.Append(MLPoliciesInfo.ReportFiltersInfo());
                sb.Append(Environment.NewLine);
            }
            if (selected[ReportPart.WebconfigModifications])
            {
                bw.ReportProgress(40, InterfaceStrings.WebConfigModTb);
                sb.Append(MLWebModificationsInfo.ReportWebModifications());
                sb.Append(Environment.NewLine);
            }
            if (selected[ReportPart.Missings])
            {
                bw.ReportProgress(50, InterfaceStrings.MissingTb);
                sb.Append(MLMissingObjectsInfo.ReportMissingObjects());
                sb.Append(Environment.NewLine);
            }
            if (selected[ReportPart.SitesAndFeatures])
            {
                bw.ReportProgress(60, InterfaceStrings.DataCollectionTb);
                sb.Append(MLStatisticsInfo.ReportSitesAndFeatures());
                sb.Append(Environment.NewLine);
            }
            if (selected[ReportPart.UlsLogs])
            {
                bw.ReportProgress(70, InterfaceStrings.UlsLogTb);
                // The date pickers are read on the window's thread.
                DateTime[] range = (DateTime[])Invoke(new Func<DateTime[]>(() => new[] { reportFrom.Value, reportTo.Value }));
                // Invoke blocks this worker until the form's thread has returned both values.
                // range[0] is the start of the range and range[1] is the end.
                sb.Append(MLULSLogsInfo.ReportULSLogs(range[0], range[1]));
                sb.Append(Environment.NewLine);
            }
            if (selected[ReportPart.InstallationCheck])
            {
                bw.ReportProgress(80, InterfaceStrings.InstallationTb);
                sb.Append(MLInstallationChecker.ReportInstallationCheck());
                sb.Append(Environment.NewLine);
            }
            // 90 is reported once every selected section has been built, just before the text
            // becomes the result.
            bw.ReportProgress(90, InterfaceStrings.Done);
            e.Result = sb.ToString();
        }

        /// <summary>
        /// Reloads the modifications after a retract even when it failed.
        /// UpdateWebConfigModifications switches the indicator back on and disables the radio
        /// buttons, and the retract button is enabled only after that reload has started.
        /// </summary>
        private void retractWebMods_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.DeactivateWebConfModsLoading();
            if (e.Error != null)
            {
                MessageBox.Show(string.Format("There was an error while retracting web.config modifications.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
            }
            UpdateWebConfigModifications();
            this.retractWebConfMods.Enabled = true;
        }
    }
}
