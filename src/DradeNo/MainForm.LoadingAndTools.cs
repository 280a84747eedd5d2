/*
 * Tracks which long-running operations are in progress on each tab of the main window, and shows
 * one shared loading overlay only over the tab the user is looking at. Each operation sets its own
 * is_* flag and asks for the overlay; switching tabs calls mainTab_SelectedIndexChanged, which
 * reads the flag for the new tab and shows or hides the overlay to match. Slow work runs in
 * BackgroundWorker DoWork handlers away from the UI thread, and the matching RunWorkerCompleted
 * handlers clear the flag, re-enable the buttons and show any error. Custom reports are kept as
 * XML strings in MLConfig.Local.CustomReports; every edit saves with Update and then reloads the
 * grid. Other handlers open tool dialogs, export data to CSV or ZIP, and manage web.config
 * modifications and timer jobs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Microsoft.SharePoint.Administration;
using DradeNo.Forms;
using MAPILab.SharePoint.Statistics.Administration;
using System.Drawing;
using System.IO;
using System.Linq;
using Statistics = MAPILab.SharePoint.Statistics;

namespace DradeNo
{
    public partial class MainForm : Form
    {
        #region Form events

        /// <summary>
        /// Runs on a BackgroundWorker thread, so it must not touch controls; any exception reaches
        /// the completion handler through e.Error.
        /// </summary>
        private void retractWebMods_DoWork(object sender, DoWorkEventArgs e)
        {
            MLWebModificationsInfo.RetractAllWebModifications();
        }

        /// <summary>
        /// Worker-thread half of the deploy; deployWebMods_RunWorkerCompleted finishes the job on
        /// the UI thread.
        /// </summary>
        private void deployWebMods_DoWork(object sender, DoWorkEventArgs e)
        {
            MLWebModificationsInfo.DeployAllWebModifications();
        }

        /// <summary>
        /// The overlay is hidden before the message box opens, so it does not sit over the error
        /// dialog. The modification list is reloaded and the deploy button re-enabled whether or
        /// not the deploy failed.
        /// </summary>
        private void deployWebMods_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            DeactivateWebConfModsLoading();
            if (e.Error != null)
            {
                MessageBox.Show(string.Format("There was an error while deploying web.config modifications.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
            }
            UpdateWebConfigModifications();
            DeployWebConfMods.Enabled = true;
        }

        private void statusStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        #region Loading statuses

        /// <summary>
        /// Each Activate/Deactivate pair sets the flag that mainTab_SelectedIndexChanged reads for
        /// its tab, then shows or hides the overlay if that tab is the one being viewed.
        /// </summary>
        private void ActivateGeneralLoading()
        {
            is_GeneralLoading = true;
            ShowLoadingForm(GeneralInfoTab, InterfaceStrings.DataCollectionInProgress);
        }

        private void DeactivateGeneralLoading()
        {
            is_GeneralLoading = false;
            HideLoadingForm(GeneralInfoTab);
        }

        private void ActivateUlsLoading()
        {
            is_UlsLoading = true;
            ShowLoadingForm(UlsLogTab, InterfaceStrings.DataCollectionInProgress);
        }

        private void ActivateTimerJobsLoading()
        {
            is_TimerJobsLoading = true;
            ShowLoadingForm(TimerJobsTab, InterfaceStrings.DataCollectionInProgress);
        }

        private void DeactivateTimerJobsLoading()
        {
            is_TimerJobsLoading = false;
            HideLoadingForm(TimerJobsTab);
        }

        private void DeactivateUlsLoading()
        {
            is_UlsLoading = false;
            HideLoadingForm(UlsLogTab);
        }

        /// <summary>
        /// Resetting perm_counter here means DeactivatePoliciesLoading must be called four times
        /// before the overlay goes away.
        /// </summary>
        private void ActivatePoliciesLoading()
        {
            is_PoliciesLoading = true;
            perm_counter = 0;
            ShowLoadingForm(PoliciesTab, InterfaceStrings.DataCollectionInProgress);
        }

        private void ActivateCustomReportsLoading()
        {
            is_CustomReportsLoading = true;
            ShowLoadingForm(CustomReportsTab);
        }

        /// <summary>
        /// The report tab and the custom reports tab share generateReport. It is re-enabled only
        /// when no report generation is running, because ActivateReportLoading disables it too.
        /// </summary>
        private void DeactivateCustomReportsLoading()
        {
            is_CustomReportsLoading = false;
            generateReport.Enabled = !is_ReportLoading;
            HideLoadingForm(CustomReportsTab);
        }

        /// <summary>
        /// Acts as a countdown. After Activate the counter is 0, the first three calls raise it to
        /// 1, 2 and 3 and return, and only the fourth call sees 3 and clears the flag and overlay.
        /// </summary>
        private void DeactivatePoliciesLoading()
        {
            if (perm_counter != 3)
            {
                perm_counter++;
                return;
            }

            is_PoliciesLoading = false;
            HideLoadingForm(PoliciesTab);
        }

        /// <summary>
        /// A null text makes ShowLoadingForm use the default data-collection label.
        /// </summary>
        private void ActivateWebConfModsLoading(string text = null)
        {
            is_WebModsLoading = true;
            ShowLoadingForm(WebConfigTab, text);
        }

        private void DeactivateWebConfModsLoading()
        {
            is_WebModsLoading = false;
            HideLoadingForm(WebConfigTab);
        }

        /// <summary>
        /// missing_counter drops by one for each operation started. Starting from 0, two
        /// activations take it to -2, and analyze stays disabled until both matching Deactivate
        /// calls bring it back to 0.
        /// </summary>
        private void ActivateMissingLoading(string text = null)
        {
            missing_counter--;
            is_MissingsLoading = true;
            analyze.Enabled = false;
            ShowLoadingForm(MissingsTab, text);
        }

        /// <summary>
        /// Only the call that returns the counter to 0 clears the flag; earlier completions leave
        /// the overlay in place.
        /// </summary>
        private void DeactivateMissingLoading()
        {
            missing_counter++;
            if (missing_counter == 0)
            {
                is_MissingsLoading = false;
                analyze.Enabled = true;
                HideLoadingForm(MissingsTab);
            }
        }

        private void ActivateSiteCollectionLoading(string text = null)
        {
            is_DeploymentLoading = true;
            ShowLoadingForm(DeploymentTab, text);
        }

        private void DeactivateSiteCollectionLoading()
        {
            is_DeploymentLoading = false;
            HideLoadingForm(DeploymentTab);
        }

        /// <summary>
        /// Disables generateReport so a second report cannot be started while one is running.
        /// </summary>
        private void ActivateReportLoading()
        {
            is_ReportLoading = true;
            generateReport.Enabled = false;
            ShowLoadingForm(ReportTab);            
        }

        /// <summary>
        /// Shows its overlay on TimerJobsTab, the same tab the timer jobs loading uses, but keeps
        /// its own flag.
        /// </summary>
        private void ActivateLastLogLoading()
        {
            is_LastLogLoading = true;
            ShowLoadingForm(TimerJobsTab, InterfaceStrings.DataCollectionInProgress);
        }

        private void DeactivateLastLogLoading()
        {
            is_LastLogLoading = false;
            HideLoadingForm(TimerJobsTab);
        }

        /// <summary>
        /// Sets generateReport back on regardless of is_CustomReportsLoading.
        /// </summary>
        private void DeactivateReportLoading()
        {
            is_ReportLoading = false;
            generateReport.Enabled = true;            
            HideLoadingForm(ReportTab);
        }

        /// <summary>
        /// A reference comparison, so a null tab is never selected.
        /// </summary>
        private bool IsTabSelected(TabPage tab)
        {
            return tab == mainTab.SelectedTab;
        }

        private void ShowLoadingForm(TabPage tab, string text = null)
        {
            // The overlay is only drawn for the tab being viewed. The is_* flags keep the state,
            // so mainTab_SelectedIndexChanged can show the overlay again later.
            if (!IsTabSelected(tab))
                return;

            // The label is set on every call, so text left over from an earlier operation is
            // replaced.
            if (text != null)
                loadingForm.SetLabelText(text);
            else
                loadingForm.SetLabelText(InterfaceStrings.DataCollectionInProgress);

            // The overlay is positioned before it becomes visible. Activate() then gives focus
            // back to the main form.
            MoveLoadingForm();
            if (!loadingForm.Visible)
                loadingForm.Visible = true;
            Activate();
        }

        /// <summary>
        /// Centers the overlay form on the main form in screen coordinates. For example, with Top
        /// 100, Height 600 and an overlay height of 100, Top becomes 100 + 300 - 50 = 350.
        /// </summary>
        private void MoveLoadingForm()
        {
            loadingForm.Top = Top + Height / 2 - loadingForm.Height / 2;
            loadingForm.Left = Left + Width / 2 - loadingForm.Width / 2;
        }

        /// <summary>
        /// If another tab is being viewed, the overlay currently shown belongs to that tab and is
        /// left alone.
        /// </summary>
        private void HideLoadingForm(TabPage tab)
        {
            if (IsTabSelected(tab))
                loadingForm.Visible = false;
        }

        #endregion Loading statuses

        /// <summary>
        /// Keeps the overlay centered while the window moves, even while the overlay is hidden.
        /// </summary>
        private void MainForm_Move(object sender, EventArgs e)
        {
            MoveLoadingForm();
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            MoveLoadingForm();
        }

        /// <summary>
        /// Rebuilds the overlay state for the tab just opened. The case numbers must follow the
        /// order of the pages in mainTab. An index outside 0 to 9 leaves tab null, and
        /// HideLoadingForm(null) then does nothing.
        /// </summary>
        private void mainTab_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Loading activation 
            bool current_tab_loading = false;
            TabPage tab = null;
            string text = InterfaceStrings.DataCollectionInProgress;
            switch (mainTab.SelectedIndex)
            {
                case 0: current_tab_loading = is_GeneralLoading; tab = GeneralInfoTab; break;
                case 1: current_tab_loading = is_TimerJobsLoading; tab = TimerJobsTab; break;
                case 2: current_tab_loading = is_PoliciesLoading; tab = PoliciesTab; break;
                case 3: current_tab_loading = is_UlsLoading; tab = UlsLogTab; break;
                case 4: current_tab_loading = is_WebModsLoading; tab = WebConfigTab; break;
                case 5: current_tab_loading = is_MissingsLoading; tab = MissingsTab; break;
                case 6: current_tab_loading = is_DeploymentLoading; tab = DeploymentTab; break;
                case 7: current_tab_loading = is_InstallationLoading; tab = InstallCheckerTab; break;
                // The report tab shows the label of the last report operation. If lastReportOp is
                // null, ShowLoadingForm falls back to the default label.
                case 8: current_tab_loading = is_ReportLoading; tab = ReportTab; text = lastReportOp; break;
                case 9: current_tab_loading = is_CustomReportsLoading; tab = CustomReportsTab; break;
            }
            if (current_tab_loading)
            {
                ShowLoadingForm(tab, text);
            }
            else
            {
                HideLoadingForm(tab);
            }
        }
        
       
        /// <summary>
        /// Makes sure the overlay is a top-level window each time the main form is activated.
        /// </summary>
        private void MainForm_Activated(object sender, EventArgs e)
        {
            loadingForm.TopLevel = true;
        }
        

        #endregion Form events

        #region Custom methods


        /// <summary>
        /// Yes recreates the selected jobs with their settings restored, No recreates them without
        /// their settings, and Cancel changes nothing. Jobs are recreated one at a time, then the
        /// grid is reloaded once.
        /// </summary>
        private void recreateJob_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show(InterfaceStrings.SaveJobsSettingRecreate, InterfaceStrings.MainFormTitle, MessageBoxButtons.YesNoCancel);
            if (result == DialogResult.Cancel)
                return;

            bool restoreSettings = result == DialogResult.Yes;
            foreach (string job in GetSelectedJobsNames())
            {
                MLJobsInfo.RecreateJob(job, restoreSettings);
            }
            UpdateJobsGridView();
        }

        /// <summary>
        /// The button is disabled and the grid cleared first, so a second run cannot start and old
        /// results cannot mix with new ones. The flag is set after RunWorkerAsync, but progress
        /// events are posted to the UI thread and cannot run before this handler returns.
        /// </summary>
        private void installationCheck_Click(object sender, EventArgs e)
        {
            installationCheck.Enabled = false;
            installationGrid.Rows.Clear();
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.WorkerReportsProgress = true;            
            bgw.DoWork += new DoWorkEventHandler(bgWorker_installationCheck_DoWork);
            bgw.ProgressChanged += new ProgressChangedEventHandler(bgWorker_installationCheck_ProgressChanged);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_installationCheck_RunWorkerCompleted);
            bgw.RunWorkerAsync();
            ActivateInstallationLoading();
        }

        /// <summary>
        /// Runs on the UI thread. It appends each result table sent through UserState to the grid.
        /// </summary>
        private void bgWorker_installationCheck_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            AddToDataGridView(installationGrid, e.UserState as DataTable );
        }

        /// <summary>
        /// Runs whether or not a check threw, so the button always becomes usable again.
        /// </summary>
        private void bgWorker_installationCheck_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            installationCheck.Enabled = true;
            DeactivateInstallationLoading();            
        }

        /// <summary>
        /// Each check returns its own DataTable, which is reported as soon as it is ready. The grid
        /// therefore fills section by section in this fixed order. The progress value is always 0
        /// because only the table matters.
        /// </summary>
        private void bgWorker_installationCheck_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bgw = sender as BackgroundWorker;
            DataTable dt = MLInstallationChecker.MLAssembliesMapilab();
            bgw.ReportProgress(0, dt);
            dt = MLInstallationChecker.MLAssembliesDevexpress();
            bgw.ReportProgress(0, dt);
            dt = MLInstallationChecker.MLConfigCheck();
            bgw.ReportProgress(0, dt);
            dt = MLInstallationChecker.MLStatisticSolution();
            bgw.ReportProgress(0, dt);
            dt = MLInstallationChecker.MLStatisticsDbVersion();
            bgw.ReportProgress(0, dt);
            dt = MLInstallationChecker.MLWebConfigs();
            bgw.ReportProgress(0, dt);
            dt = MLInstallationChecker.MLResources();
            bgw.ReportProgress(0, dt);
            dt = MLInstallationChecker.MLFeaturesDefinitions();
            bgw.ReportProgress(0, dt);
            dt = MLInstallationChecker.MLWebServiceFeatures();
            bgw.ReportProgress(0, dt);
            dt = MLInstallationChecker.MLSitesFeatures();
            bgw.ReportProgress(0, dt);            
            dt = MLInstallationChecker.MLTimerJobs();
            bgw.ReportProgress(0, dt);
        }

        private void DeactivateInstallationLoading()
        {
            is_InstallationLoading = false;
            HideLoadingForm(InstallCheckerTab);
        }

        private void ActivateInstallationLoading()
        {
            is_InstallationLoading = true;
            ShowLoadingForm(InstallCheckerTab, InterfaceStrings.InstallationCheckerInProgress);
        }

        /// <summary>
        /// Row index -1 is the header row, which gets no custom formatting.
        /// </summary>
        private void installationGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridView currentGrid = sender as DataGridView;
            if (e.RowIndex < 0)
                return;

            DataGridViewRow currentRow = currentGrid.Rows[e.RowIndex];

            // A row whose InstallTblSub cell is empty is drawn in bold for the whole row.
            if (e.ColumnIndex == currentGrid.Columns[CommonStrings.InstallTblSub].Index)
            {
                if (String.IsNullOrEmpty(e.Value.ToString()))
                {
                    // A row style set by the status colouring below has no font of its own.
                    Font currentFont = (currentRow.HasDefaultCellStyle ? currentRow.DefaultCellStyle.Font : null)
                        ?? currentRow.InheritedStyle.Font ?? currentGrid.Font;

                    // The Bold check means a new Font is created only once, not on every
                    // formatting pass.
                    if (!currentFont.Bold)
                        currentRow.DefaultCellStyle.Font = new Font(currentFont, FontStyle.Bold);
                }
            }

            // Empty cells show "-" centered. This changes e.Value, so the status test below sees
            // "-" for an empty status.
            if (String.IsNullOrEmpty(e.Value.ToString()))
            {
                e.Value = "-";
                e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }

            // The whole row is colored by its status cell: red when it equals InstallFail, green
            // for any other value.
            if (e.ColumnIndex == currentGrid.Columns[CommonStrings.InstallTblStatus].Index)
            {
                if (e.Value.ToString() == CommonStrings.InstallFail)
                    currentRow.DefaultCellStyle.ForeColor = Color.Red;
                else currentRow.DefaultCellStyle.ForeColor = Color.Green;
            }
        }

        /// <summary>
        /// Columns are created from the first table added to an empty grid. Later tables are
        /// written into cells by column name, so their columns must already exist in the grid.
        /// </summary>
        private void AddToDataGridView(DataGridView dgv, DataTable table)
        {
            if (dgv.Columns.Count == 0)
            {
                foreach (DataColumn col in table.Columns)
                {
                    DataGridViewTextBoxColumn colBox = new DataGridViewTextBoxColumn();
                    colBox.Name = col.ColumnName;
                    colBox.HeaderText = col.ColumnName;
                    dgv.Columns.Add(colBox);
                }

                // Only the status and main columns get fixed widths (55 and 150); the rest keep
                // the default width.
                foreach (DataGridViewColumn col in dgv.Columns)
                {
                    if (col.Name == CommonStrings.InstallTblStatus)
                        col.Width = 55;
                    if (col.Name == CommonStrings.InstallTblMain)
                        col.Width = 150;
                }
            }

            foreach (DataRow row in table.Rows)
            {
                // Rows.Add() adds an empty row at the end, and that last row is then filled column
                // by column.
                dgv.Rows.Add();
                DataGridViewRow dgvRow = dgv.Rows[dgv.Rows.Count - 1];
                foreach (DataColumn col in table.Columns)
                {
                    dgvRow.Cells[col.ColumnName].Value = row[col];
                }
            }
        }

        /// <summary>
        /// Both radio buttons share this handler, and the branch is chosen by the sender's Name.
        /// The manual list is loaded the first time the manual panel is shown, when the grid has no
        /// DataSource yet.
        /// </summary>
        private void webConfigRb_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as RadioButton).Name == "manualWcRb")
            {
                HideWebConfigPanel(0);
                globalWebConfLayout.Enabled = false;
                manualWebConfLayout.Enabled = true;
                if (manualWebConfigGrid.DataSource == null)
                    ManualWebConfRefresh();
            }
            else
            {
                HideWebConfigPanel(1);
                manualWebConfLayout.Enabled = false;
                globalWebConfLayout.Enabled = true;
            }
        }

        /// <summary>
        /// Index 0 collapses column 0 and gives column 1 the full width; any other index does the
        /// opposite. SuspendLayout/ResumeLayout make the panel lay out only once after both styles
        /// change.
        /// </summary>
        private void HideWebConfigPanel(int index)
        {
            webConfigMainPanel.SuspendLayout();
            var visible = new ColumnStyle(SizeType.Percent, 100F);
            var hidden = new ColumnStyle(SizeType.Percent, 0F);
            if (index == 0)
            {
                webConfigMainPanel.ColumnStyles[0] = hidden;
                webConfigMainPanel.ColumnStyles[1] = visible;
            }
            else
            {
                webConfigMainPanel.ColumnStyles[0] = visible;
                webConfigMainPanel.ColumnStyles[1] = hidden;
            }
            webConfigMainPanel.ResumeLayout();
        }

        private void RefreshManualWebConfBtn_Click(object sender, EventArgs e)
        {
            ManualWebConfRefresh();
        }

        /// <summary>
        /// Enables the two radio buttons again, which ManualWebConfRefresh disabled. On error the
        /// grid keeps its previous data source.
        /// </summary>
        private void webConfManualRefreshWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            manualWcRb.Enabled = true;
            GlobalWcRb.Enabled = true;
            DeactivateWebConfModsLoading();

            if (e.Error == null)
                manualWebConfigGrid.DataSource = e.Result;
            else MessageBox.Show(string.Format("There is an error while getting all web.config pathes. Error -{0}", e.Error.ToString()));
        }

        private void webConfManualRefreshWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = MLWebConfigManual.GetWebConfigsModsInfo();
        }

        /// <summary>
        /// A new worker is created for each refresh. The radio buttons stay disabled until it
        /// completes, so the user cannot switch panels while loading.
        /// </summary>
        private void ManualWebConfRefresh()
        {
            BackgroundWorker webConfManualRefreshWorker = new BackgroundWorker();
            ActivateWebConfModsLoading();
            webConfManualRefreshWorker.DoWork += new DoWorkEventHandler(webConfManualRefreshWorker_DoWork);
            webConfManualRefreshWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(webConfManualRefreshWorker_RunWorkerCompleted);
            manualWcRb.Enabled = false;
            GlobalWcRb.Enabled = false;
            webConfManualRefreshWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Applies the change synchronously to every selected row's Path, then starts a background
        /// refresh to show the result.
        /// </summary>
        private void manualWcApply_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in manualWebConfigGrid.SelectedRows)
            {
                MLWebConfigManual.ApplyToWebConfig(row.Cells["Path"].Value.ToString());
            }
            ManualWebConfRefresh();
        }

        /// <summary>
        /// Works like apply: it removes from each selected path in turn, then refreshes.
        /// </summary>
        private void ManualWcRemove_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in manualWebConfigGrid.SelectedRows)
            {
                MLWebConfigManual.RemoveFromWebConfig(row.Cells["Path"].Value.ToString());
            }
            ManualWebConfRefresh();
        }



        /// <summary>
        /// Runs on the UI thread, unlike the worker version, so the window does not respond until
        /// the retract finishes.
        /// </summary>
        private void retractWebConfMods_Click_1(object sender, EventArgs e)
        {
            MLWebModificationsInfo.RetractAllWebModifications();
            UpdateWebConfigModifications();
        }

        private void DeployWebConfMods_Click_1(object sender, EventArgs e)
        {
            MLWebModificationsInfo.DeployAllWebModifications();
            UpdateWebConfigModifications();
        }

        private void popularQueueBtn_Click(object sender, EventArgs e)
        {
            PopularQueueHits hits = new PopularQueueHits();
            hits.Show();
        }

        /// <summary>
        /// Builds one WebConfInfo for each selected grid row. IsContent is true when the web
        /// service cell equals WebModContent, and every entry uses MLWebModificationsInfo.owner as
        /// its owner.
        /// </summary>
        private void retractSelected_Click(object sender, EventArgs e)
        {
            List<WebConfInfo> selected = new List<WebConfInfo>();
            foreach (DataGridViewRow row in webConfigModifications.Rows)
            {
                if (row.Selected)
                {
                    WebConfInfo selRow = new WebConfInfo();
                    selRow.IsContent = row.Cells[CommonStrings.WebModTblWebService].Value.ToString() == CommonStrings.WebModContent;
                    selRow.Owner = MLWebModificationsInfo.owner;
                    selRow.Name = row.Cells[CommonStrings.WebModTblName].Value.ToString();
                    selRow.Path = row.Cells[CommonStrings.WebModTblPath].Value.ToString();
                    selected.Add(selRow);
                }
            }
            MLWebModificationsInfo.RetractSelectedWebConfigMods(selected);
            UpdateWebConfigModifications();
        }

        /// <summary>
        /// Active queries are turned into comma-separated text and saved. An exception from the
        /// query or from saving is shown to the user and not rethrown.
        /// </summary>
        private void dbQueriesToCsv_Click(object sender, EventArgs e)
        {
            try
            {
                Helper.SaveStringToCsv(Helper.GetCSVFromDataTable(MLStatisticsInfo.GetActiveQueries(), ","));
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Error while getting active queries. Error: {0}", ex.ToString()), InterfaceStrings.MainFormTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The filter is stored before the null check, so the filter dialog shows the last value
        /// even if no site list has been loaded yet. Matching is a case-insensitive substring test
        /// on each item's ToString(), so an empty filter matches every item. HasFeature sets each
        /// item's check box.
        /// </summary>
        private void FilterSiteCollections(string filter)
        {
            deploymentFilter = filter;
            if (savedSiteColList == null)
                return;

            sitesAndFeatureChkBxLst.BeginUpdate();
            sitesAndFeatureChkBxLst.Items.Clear();

            foreach (SiteFeatureStatus item in savedSiteColList)
            {
                if (item.ToString().IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    sitesAndFeatureChkBxLst.Items.Add(item, item.HasFeature);
            }

            sitesAndFeatureChkBxLst.EndUpdate();
        }

        /// <summary>
        /// Sends the selected jobs' common server to the dialog. For servers A, A, B, server is A
        /// after the first item and becomes CommonStrings.Any at B. With no selection it stays
        /// empty.
        /// </summary>
        private void changeServerBtn_Click(object sender, EventArgs e)
        {
            var selected_jobs = GetSelectedJobsNames();
            var selected_servers = GetSelectedJobsColumnValues(CommonStrings.JobsTblServer);            
            string server = string.Empty;
            foreach (var item in selected_servers)
            {
                if (string.IsNullOrEmpty(server))
                    server = item;
                else if (server != item)
                {
                    server = CommonStrings.Any;
                    break;
                }
            }

            // The dialog is modal, so the jobs grid is reloaded only after it closes.
            TimerJobServer serverDialog = new TimerJobServer(selected_jobs, server);
            serverDialog.ShowDialog();
            UpdateJobsGridView();
        }
        
        /// <summary>
        /// The filter changes only when the dialog returns OK.
        /// </summary>
        private void filterSitesBtn_Click(object sender, EventArgs e)
        {
            DeploymentFilter fltDialog = new DeploymentFilter(deploymentFilter);
            if (fltDialog.ShowDialog() == DialogResult.OK)
                FilterSiteCollections(fltDialog.FilterValue);
        }

        private void tableLayoutPanel3_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// The same form opens statistics databases when IsStatisticsDb is true and queue databases
        /// when it is false. It is shown modeless.
        /// </summary>
        private void createDbBtn_Click(object sender, EventArgs e)
        {
            StatQueueDatabases dbForm = new StatQueueDatabases(this);
            dbForm.IsStatisticsDb = true;
            dbForm.Show();
        }

        private void createQDbBtn_Click(object sender, EventArgs e)
        {
            StatQueueDatabases dbForm = new StatQueueDatabases(this);
            dbForm.IsStatisticsDb = false;
            dbForm.Show();
        }

        private void encryptBtn_Click(object sender, EventArgs e)
        {
            Encryption encryptionForm = new Encryption();
            encryptionForm.Show();
        }

        private void LogTo_ValueChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Starts a background export of the ULS logs that cover the latest run of the selected
        /// timer job, and shows the overlay on the timer jobs tab.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_lastLog_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_lastLog_RunWorkerCompleted);
            bw.WorkerReportsProgress = true;
            bw.RunWorkerAsync();
            ActivateLastLogLoading();
        }

        /// <summary>
        /// If not exactly one job is selected, it returns with no result and not cancelled, so the
        /// completion handler only hides the overlay. A job with no history sets Cancel, which
        /// reaches the completion handler as Cancelled.
        /// </summary>
        private void bw_lastLog_DoWork(object sender, DoWorkEventArgs e)
        {
            var selJobs = GetSelectedJobsNames();
            if (selJobs.Count != 1)
                return;                        
            var historyEntries = MLJobsInfo.GetJobDefByTitle(selJobs[0]).HistoryEntries;            
            if (historyEntries.Count() == 0)
            {
                e.Cancel = true;
                return;
            }
            
            // The newest run is chosen by StartTime. Its start and end times are converted to
            // local time before log files are picked for that range.
            var entry = historyEntries.OrderByDescending(x => x.StartTime).FirstOrDefault();
                        
            long size = 0;
            string[] logs = MLULSLogsInfo.GetUlsLogFilesForDates(entry.ServerName, entry.StartTime.ToLocalTime(), entry.EndTime.ToLocalTime(), out size);

            // A result is set only when the matching logs have a total size above zero. Otherwise
            // the completion handler saves nothing and says nothing.
            if (size > 0)
            {
                e.Result = logs;
            }
        }

        /// <summary>
        /// Checks are made in order: error, then no history, then result. On the success path the
        /// overlay stays visible until the save dialog closes and the archive has been written.
        /// </summary>
        private void bw_lastLog_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                DeactivateLastLogLoading();
                MessageBox.Show(string.Format("There was an error while retrieving log records.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
                return;
            }
            if (e.Cancelled)
            {
                DeactivateLastLogLoading();
                MessageBox.Show("There is no history for this job");
                return;
            }
            if (e.Result != null)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "ZIP files (*.zip)|*.zip";                
                if (dlg.ShowDialog() == DialogResult.OK)
                {                    
                    MLULSLogsInfo.SaveUlsLogsToArchive(e.Result as string[], dlg.FileName);
                    MessageBox.Show("Archive with logs was saved");
                }
            }
            DeactivateLastLogLoading();
        }

        /// <summary>
        /// The new definition is turned into XML, appended to the stored list, saved with Update,
        /// and the grid is reloaded.
        /// </summary>
        private void NewCustomReportBtn_Click(object sender, EventArgs e)
        {
            CustomReportEdit dlg = new CustomReportEdit();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Statistics.Reports.Helpers.MLReportDefinition rd = dlg.ReportDefinition;
                MLConfig.Local.CustomReports.Add(Statistics.Reports.Helpers.MLReportGenerator.GetXmlForReportDefinition(rd));
                MLConfig.Local.Update();
                CustomReportsRefresh();
            }
        }

        /// <summary>
        /// The grid is filled at once on the UI thread, then filled again by the worker, whose
        /// table replaces the first one when it completes.
        /// </summary>
        private void CustomReportsRefresh()
        {
            customReportsGrid.DataSource = MLCustomReportsInfo.GetReportsDataTable();
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(CustReports_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CustReports_RunWorkerCompleted);
            bw.RunWorkerAsync();
            ActivateCustomReportsLoading();
        }

        /// <summary>
        /// On error the grid keeps the table loaded at the start of CustomReportsRefresh.
        /// </summary>
        private void CustReports_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(string.Format("There was an error while retrieving custom reports.\n {0}", e.Error.ToString()), InterfaceStrings.MainFormTitle);
            }
            else
            {
                customReportsGrid.DataSource = (DataTable)e.Result;
            }
            DeactivateCustomReportsLoading();
        }

        private void CustReports_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = MLCustomReportsInfo.GetReportsDataTable();
        }

        /// <summary>
        /// The grid row index is used directly as the position in MLConfig.Local.CustomReports, so
        /// grid rows must stay in the stored order.
        /// </summary>
        private void EditCustomReportBtn_Click(object sender, EventArgs e)
        {
            int index = GetSelectedCustomReport();
            if (index < 0)
                return;
            Statistics.Reports.Helpers.MLReportDefinition rd = MLCustomReportsInfo.GetReport(index);
            CRSimpleEditForm dlg = new CRSimpleEditForm(rd);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                rd = dlg.ReportDefinition;
                MLConfig.Local.CustomReports[index] = Statistics.Reports.Helpers.MLReportGenerator.GetXmlForReportDefinition(rd);
                MLConfig.Local.Update();
                CustomReportsRefresh();
            }
        }

        /// <summary>
        /// Returns the first selected row from the top, or -1 when no row is selected.
        /// </summary>
        private int GetSelectedCustomReport()
        {
            int res = -1;
            for (int i = 0; i < customReportsGrid.Rows.Count; i++)
            {
                if (customReportsGrid.Rows[i].Selected)
                {
                    res = i;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Removes the report at once, with no confirmation, and saves the change.
        /// </summary>
        private void RemoveCustomReportBtn_Click(object sender, EventArgs e)
        {
            int index = GetSelectedCustomReport();
            if (index < 0)
                return;
            MLConfig.Local.CustomReports.RemoveAt(index);
            MLConfig.Local.Update();
            CustomReportsRefresh();
        }

        /// <summary>
        /// The file is overwritten (append is false) with the XML of all custom reports.
        /// </summary>
        private void ExportCustomReportsBtn_Click(object sender, EventArgs e)
        {
            string xmlString = MLConfig.Local.CustomReports.ToXmlString();
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Text files (*.xml)|*.xml";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                using (StreamWriter sw = new StreamWriter(dlg.FileName, false))
                {
                    sw.WriteLine(xmlString);
                }
                MessageBox.Show(string.Format("Custom reports was exported to file {0}.", dlg.FileName), this.Text);
            }
        }

        /// <summary>
        /// The trimmed file is read as a report collection when it starts with
        /// &lt;CustomReports&gt;, and as a single report otherwise. Each report is checked: valid
        /// ones are added and invalid ones counted. Update runs only if at least one was added. For
        /// example, three reports with one invalid gives two added, one save and a warning. The
        /// grid is refreshed after any file is chosen, even when import failed.
        /// </summary>
        private void ImportCustomReportsBtn_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "XML files (*.xml)|*.xml";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                using (StreamReader sr = new StreamReader(dlg.FileName))
                {
                    try
                    {
                        string xmlString = sr.ReadToEnd().Trim();
                        string[] reports;
                        if (xmlString.StartsWith("<CustomReports>"))
                            reports = Statistics.Common.MLCustomXmlReports.FromXmlString(xmlString);
                        else
                            reports = new string[] { xmlString };
                        int errorCount = 0;
                        bool toSave = false;
                        foreach (var rep in reports)
                        {
                            if (MLCustomReportsInfo.IsValidXml(rep))
                            {
                                MLConfig.Local.CustomReports.Add(rep);
                                toSave = true;
                            }
                            else errorCount++;
                        }
                        if (toSave)
                            MLConfig.Local.Update();
                        if (errorCount > 0)
                            MessageBox.Show("Some reports were not imported because of wrong Report definition format.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format("There was an error while importing custom reports.\n{0}", ex.ToString()), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                CustomReportsRefresh();
            }
        }

        private void CustomReportsRefreshBtn_Click(object sender, EventArgs e)
        {
            CustomReportsRefresh();
        }

        /// <summary>
        /// Same flow as EditCustomReportBtn_Click, but it opens the full CustomReportEdit dialog in
        /// place of CRSimpleEditForm.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            int index = GetSelectedCustomReport();
            if (index < 0)
                return;
            Statistics.Reports.Helpers.MLReportDefinition rd = MLCustomReportsInfo.GetReport(index);
            CustomReportEdit dlg = new CustomReportEdit(rd);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                rd = dlg.ReportDefinition;
                MLConfig.Local.CustomReports[index] = Statistics.Reports.Helpers.MLReportGenerator.GetXmlForReportDefinition(rd);
                MLConfig.Local.Update();
                CustomReportsRefresh();
            }
        }

        /// <summary>
        /// Sets every farm timer service instance that is not Online to Online, and saves each
        /// change with Update. Instances already online are left alone.
        /// </summary>
        private void activateTimerBtn_Click(object sender, EventArgs e)
        {
            foreach (SPTimerServiceInstance service in SPFarm.Local.TimerService.Instances)
            {
                if (service.Status != SPObjectStatus.Online)
                {
                    service.Status = SPObjectStatus.Online;
                    service.Update();
                }
            }
        }

        /// <summary>
        /// Opens the database form without setting IsStatisticsDb.
        /// </summary>
        private void databasesBtn_Click(object sender, EventArgs e)
        {
            StatQueueDatabases sqDb = new StatQueueDatabases(this);
            sqDb.Show();
        }

        #endregion Custom methods

        /// <summary>
        /// Disposes the designer-created components only when disposing is true, then lets the base
        /// Form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
