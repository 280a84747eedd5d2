/*
 * Builds the main window of a SharePoint administration tool and drives every tab from it. The
 * constructor first reads the local farm and configuration objects and ends the process if either
 * read throws, so the window is only built when both can be reached. On Load, captions are
 * localized, the loading overlay is shown and each tab's data is requested. Most handlers read the
 * current selection from a grid or checked list and hand it as the argument to a new
 * BackgroundWorker, marking that tab as loading. Timer job enable, disable and run-now calls
 * instead run on the UI thread and then refresh the jobs grid.
 */
using DradeNo.Common;
using MAPILab.SharePoint.CleanMissingDependencies;
using MAPILab.SharePoint.Statistics;
using MAPILab.SharePoint.Statistics.Administration;
using Microsoft.SharePoint.Administration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace DradeNo
{
    public partial class MainForm : Form
    {
        private int perm_counter = 0;
        private int missing_counter = 0;

        // Loads
        private bool is_GeneralLoading = false;
        private bool is_TimerJobsLoading = false;
        private bool is_PoliciesLoading = false;
        private bool is_WebModsLoading = false;
        private bool is_MissingsLoading = false;
        private bool is_DeploymentLoading = false;
        private bool is_UlsLoading = false;
        private bool is_ReportLoading = false;
        private bool is_InstallationLoading = false;
        private bool is_CustomReportsLoading = false;
        private bool is_LastLogLoading = false;
        List<SiteFeatureStatus> savedSiteColList = null;

        /// <summary>
        /// These control fields are assigned by InitializeComponent, so they stay null until the
        /// constructor has called it; SetInterface and the Load handler depend on that order.
        /// </summary>
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private TabControl mainTab;
        private TabPage GeneralInfoTab;
        private TabPage TimerJobsTab;
        private TabPage PoliciesTab;
        private TableLayoutPanel tableLayoutPanel3;
        private Label hidedDataTypesLbl;
        private CheckedListBox dataTypesPermissions;
        private Label disabledReportsLbl;
        private ListBox disabledReports;
        private TabPage UlsLogTab;
        private TabPage WebConfigTab;
        private TabPage MissingsTab;
        private TabPage DeploymentTab;
        private TableLayoutPanel tableLayoutPanel4;
        private DateTimePicker LogTo;
        private Label toLogLbl;
        private DataGridView ulsLogDataGridView;
        private DateTimePicker LogFrom;
        private Label fromLogLbl;
        private Button GetLogBtn;
        private TableLayoutPanel tableLayoutPanel5;
        private TableLayoutPanel tableLayoutPanel6;
        private Label missingFeaturesLbl;
        private Label missingWebpartLbl;
        private CheckedListBox missingWebpartsChkLstBx;
        private Button removeMissingFeauteres;
        private Button removeMissingWebparts;
        private CheckedListBox missingFeauteresChkLstBx;
        private Label databaseLbl;
        private ComboBox databaseCmbBx;
        private Button analyze;
        private TableLayoutPanel tableLayoutPanel7;
        private Button applyFeatures;
        private CheckedListBox sitesAndFeatureChkBxLst;
        private ComboBox levelCmbBx;
        private Label globalPoliciesLbl;
        private DataGridView othersPermissionsDataGridView;
        private TableLayoutPanel tableLayoutPanel8;
        private DataGridView overallGridView;
        private Button refreshOverall;
        private TableLayoutPanel tableLayoutPanel2;
        private Button showHistoryJobs;
        private Button enableJobs;
        private Button disableJobs;
        private Button refreshJobs;
        private DataGridView jobsDtGrdVw;
        private Button runNowJobs;
        private Button selectAllMissing;
        private Button unselectAllMissing;
        private Button unselectAllSites;
        private Button selectAllSites;
        private Button refreshSites;
        private Label siteCollectionsLbl;
        private TabPage ReportTab;
        private TableLayoutPanel tableLayoutPanel9;
        private Label reportIncludeLbl;
        private CheckBox generalInfoChkBx;
        private CheckBox timerJobsChkBx;
        private CheckBox policiesChkBx;
        private CheckBox webConfModsChkBx;
        private CheckBox missingChkBx;
        private CheckBox sitesChkBx;
        private CheckBox ulsLogsChkBx;
        private Button generateReport;
        private Label label19;
        private Label label20;
        private DateTimePicker reportFrom;
        private DateTimePicker reportTo;
        private Label GeneralInfoLbl;
        private Label timerJobsLbl;
        private Label policiesLbl;
        private Label ulsLogLbl;
        private Label deploymentLbl;
        private Label reportLbl;
        private Label missingsLbl;
        private Label webConfModLbl;
        private Button recreateJob;
        private TabPage InstallCheckerTab;
        private TableLayoutPanel tableLayoutPanel10;
        private Button installationCheck;
        private DataGridView installationGrid;
        private Label installationInfo;
        private CheckBox installationReportChkBx;
        private RadioButton GlobalWcRb;
        private RadioButton manualWcRb;
        private TableLayoutPanel webConfigMainPanel;
        private TableLayoutPanel manualWebConfLayout;
        private Label label1;
        private DataGridView manualWebConfigGrid;
        private Button ManualWcRemove;
        private Button manualWcApply;
        private Button RefreshManualWebConfBtn;
        private TableLayoutPanel globalWebConfLayout;
        private DataGridView webConfigModifications;
        private Button DeployWebConfMods;
        private Button retractWebConfMods;
        private Label mapilabWebConfLbl;
        private Button popularQueueBtn;
        private Button retractSelected;
        private Button dbQueriesToCsv;
        private Button changeServerBtn;
        private Button filterSitesBtn;
        private Label label2;
        private DataGridView globalFiltersGrd;
        private Button encryptBtn;
        private Button button1;
        private TabPage CustomReportsTab;
        private TableLayoutPanel tableLayoutPanel11;
        private DataGridView customReportsGrid;
        private Button EditCustomReportBtn;
        private Button NewCustomReportBtn;
        private Button RemoveCustomReportBtn;
        private Button ExportCustomReportsBtn;
        private Button ImportCustomReportsBtn;
        private Button CustomReportsRefreshBtn;
        private Button button2;
        private Button activateTimerBtn;
        private Button databasesBtn;

        private string deploymentFilter = string.Empty;
        /// <summary>
        /// One overlay instance is shared by every tab: the constructor sets up its spinner and
        /// hides it, Load gives it an owner and shows it, and report progress updates its text
        /// through ShowLoadingForm.
        /// </summary>
        private LoadingForm loadingForm = new LoadingForm();

        /// <summary>
        /// Holds the most recent report progress text, for example "Preparing report: Policies", as
        /// built in reportWorker_ProgressChanged.
        /// </summary>
        private string lastReportOp = String.Empty;

        public MainForm()
        {
            // test SQL server connection
            try
            {
                // Both values are thrown away; all that matters is whether reading them throws.
                SPFarm farm = SPFarm.Local;
                MLConfig config = MLConfig.Local;
            }
            catch (Exception)
            {
                // Exit code 1 ends the process here, before InitializeComponent runs, so no partly
                // built window is ever shown.
                MessageBox.Show(InterfaceStrings.SqlServSartError, InterfaceStrings.MainFormTitle);
                Environment.Exit(1);
            }

            InitializeComponent();
            // OptimizedDoubleBuffer with AllPaintingInWmPaint draws the form to an off-screen
            // buffer in one paint pass and skips the separate background erase, which keeps
            // repaints from flickering.
            this.SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);

            // The overlay stays hidden until Load sets its owner and shows it; TopLevel keeps it a
            // separate window rather than a child control of this form.
            loadingForm.Visible = false;
            loadingForm.LoadingCircle.OuterCircleRadius = 40;
            loadingForm.LoadingCircle.InnerCircleRadius = 27;
            loadingForm.LoadingCircle.NumberSpoke = 100;
            loadingForm.TopLevel = true;
        }

        /// <summary>
        /// Copies the localized captions from InterfaceStrings onto tabs, labels, buttons and check
        /// boxes. Some captions are shared: all three refresh buttons use RefreshBtn, and each
        /// report check box reuses its tab's caption, so the report options always match the tab
        /// names.
        /// </summary>
        private void SetInterface()
        {
            this.Text = InterfaceStrings.MainFormTitle;

            GeneralInfoTab.Text = InterfaceStrings.GeneralInfoTb;
            TimerJobsTab.Text = InterfaceStrings.TimerJobsTb;
            PoliciesTab.Text = InterfaceStrings.PoliciesTb;
            UlsLogTab.Text = InterfaceStrings.UlsLogTb;
            WebConfigTab.Text = InterfaceStrings.WebConfigModTb;
            MissingsTab.Text = InterfaceStrings.MissingTb;
            ReportTab.Text = InterfaceStrings.ReportTb;
            DeploymentTab.Text = InterfaceStrings.DataCollectionTb;

            GeneralInfoLbl.Text = InterfaceStrings.GenInfoLbl;
            timerJobsLbl.Text = InterfaceStrings.TimerJobsLbl;
            policiesLbl.Text = InterfaceStrings.PoliciesLbl;
            ulsLogLbl.Text = InterfaceStrings.UlsLogLbl;
            missingsLbl.Text = InterfaceStrings.MissingsLbl;

            webConfModLbl.Text = InterfaceStrings.WebConfLbl;

            deploymentLbl.Text = InterfaceStrings.DeploymentLbl;
            reportLbl.Text = InterfaceStrings.ReportLbl;

            refreshOverall.Text = InterfaceStrings.RefreshBtn;
            popularQueueBtn.Text = InterfaceStrings.PopularQueueBtn;
            refreshJobs.Text = InterfaceStrings.RefreshBtn;
            enableJobs.Text = InterfaceStrings.EnableBtn;
            disableJobs.Text = InterfaceStrings.DisableBtn;
            runNowJobs.Text = InterfaceStrings.RunNowBtn;
            showHistoryJobs.Text = InterfaceStrings.JobsHitoryBtn;

            hidedDataTypesLbl.Text = InterfaceStrings.HidedDataTypesLbl;
            disabledReportsLbl.Text = InterfaceStrings.DisabledReportsLbl;
            globalPoliciesLbl.Text = InterfaceStrings.GlobalPoliciesLbl;

            fromLogLbl.Text = InterfaceStrings.FromLbl;
            toLogLbl.Text = InterfaceStrings.ToLbl;
            GetLogBtn.Text = InterfaceStrings.GetLogBtn;

            retractWebConfMods.Text = InterfaceStrings.RetractWebConfigBtn;
            DeployWebConfMods.Text = InterfaceStrings.DeployWebConfigBtn;
            mapilabWebConfLbl.Text = InterfaceStrings.MapilabsWebConfigLbl;
            retractSelected.Text = InterfaceStrings.RetractSelectedWebModsBtn;
            RefreshManualWebConfBtn.Text = InterfaceStrings.ManualConfigsRefreshBtn;
            manualWcApply.Text = InterfaceStrings.ManualConfigsApplyBtn;
            ManualWcRemove.Text = InterfaceStrings.ManualConfigsRemoveBtn;


            databaseLbl.Text = InterfaceStrings.DataBaseLbl;
            analyze.Text = InterfaceStrings.AnalyzeBtn;
            removeMissingFeauteres.Text = InterfaceStrings.RemoveMissingFeaturesBtn;
            removeMissingWebparts.Text = InterfaceStrings.RemoveMissingWebpartsBtn;
            missingFeaturesLbl.Text = InterfaceStrings.MissingFeaturesLbl;
            missingWebpartLbl.Text = InterfaceStrings.MissingWebpartsLbl;
            selectAllMissing.Text = InterfaceStrings.SelectAllBtn;
            unselectAllMissing.Text = InterfaceStrings.UnselectAllBtn;

            refreshSites.Text = InterfaceStrings.RefreshBtn;
            selectAllSites.Text = InterfaceStrings.SelectAllBtn;
            unselectAllSites.Text = InterfaceStrings.UnselectAllBtn;
            applyFeatures.Text = InterfaceStrings.EnableDataCollectionBtn;
            siteCollectionsLbl.Text = InterfaceStrings.SiteCollectionsLbl;

            reportIncludeLbl.Text = InterfaceStrings.ReportIncludeLbl;
            generateReport.Text = InterfaceStrings.GenerateBtn;
            generalInfoChkBx.Text = InterfaceStrings.GeneralInfoTb;
            policiesChkBx.Text = InterfaceStrings.PoliciesTb;
            timerJobsChkBx.Text = InterfaceStrings.TimerJobsTb;
            webConfModsChkBx.Text = InterfaceStrings.WebConfigModTb;
            missingChkBx.Text = InterfaceStrings.MissingTb;
            sitesChkBx.Text = InterfaceStrings.DataCollectionTb;
            ulsLogsChkBx.Text = InterfaceStrings.UlsLogTb;
            installationReportChkBx.Text = InterfaceStrings.InstallationTb;

            InstallCheckerTab.Text = InterfaceStrings.InstallationTb;
            installationInfo.Text = InterfaceStrings.InstallationInfo;
            installationCheck.Text = InterfaceStrings.InstallationCheckBtn;
        }

        /// <summary>
        /// The order matters. The overlay gets its owner before Show so it stays above this form
        /// and minimizes with it. Captions are set before any data arrives. The Update calls mostly
        /// start background work, so Load returns while the grids are still filling.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            loadingForm.Owner = this;
            loadingForm.Show();

            SetInterface();
            UpdateOverallGrid();
            UpdateJobsGridView();
            UpdatePermissions();
            SetDateTimePickersShortFormat();
            // Opens the log range one hour back, so at 14:30 the From picker reads 13:30.
            LogFrom.Value = DateTime.Now.AddHours(-1);
            // The combo lists the enum's names as strings; GetLogBtn_Click turns the selected name
            // back into the enum with Enum.Parse, so this list must keep holding those exact
            // names.
            levelCmbBx.DataSource = Enum.GetNames(typeof(MLULSLogsInfo.MsgLevel)).ToList();
            UpdateWebConfigModifications();
            DatabasesComboboxBind();
            UpdateSitesAndFeaturesChkBxLst(null);
            reportFrom.Value = DateTime.Now.AddHours(-1);
            HideWebConfigPanel(1);
            CustomReportsRefresh();
        }

        /// <summary>
        /// Builds one display pattern from the current culture's short date and short time
        /// patterns, joined by two spaces. Under en-US this gives "M/d/yyyy  h:mm tt", so 1:30 PM
        /// on the fifth of March shows as "3/5/2024  1:30 PM". The same pattern goes to both log
        /// pickers and both report pickers.
        /// </summary>
        private void SetDateTimePickersShortFormat()
        {
            DateTimeFormatInfo dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
            string customTimeFormat = string.Format("{0}  {1}", dateTimeFormat.ShortDatePattern, dateTimeFormat.ShortTimePattern);

            LogFrom.Format = DateTimePickerFormat.Custom;
            LogFrom.CustomFormat = customTimeFormat;

            LogTo.Format = DateTimePickerFormat.Custom;
            LogTo.CustomFormat = customTimeFormat;

            reportFrom.Format = DateTimePickerFormat.Custom;
            reportFrom.CustomFormat = customTimeFormat;

            reportTo.Format = DateTimePickerFormat.Custom;
            reportTo.CustomFormat = customTimeFormat;
        }

        /// <summary>
        /// Returns the job name of each selected row in the jobs grid, or an empty list when
        /// nothing is selected.
        /// </summary>
        private List<String> GetSelectedJobsNames()
        {
            return GetSelectedJobsColumnValues(CommonStrings.JobsTblJobName);
        }

        /// <summary>
        /// Returns one value per selected row, in the order of the grid's SelectedRows collection;
        /// with no selection the list comes back empty. A null cell value makes the ToString call
        /// throw.
        /// </summary>
        private List<String> GetSelectedJobsColumnValues(string columnName)
        {
            List<String> values = new List<String>();
            DataGridViewSelectedRowCollection selectedRows = jobsDtGrdVw.SelectedRows;
            if (selectedRows.Count == 0)
            {
                return values;
            }

            foreach (DataGridViewRow item in selectedRows)
            {
                values.Add(item.Cells[columnName].Value.ToString());
            }

            return values;
        }

        /// <summary>
        /// Rebinds a grid and restores its previous selection by row index, not by record, so if
        /// the new data is ordered differently, other records end up selected. With zero or one
        /// row, or when every old selected index is past the new end, it returns and leaves the
        /// selection the binding produced.
        /// </summary>
        private void UpdateDataGridViewDataSource(DataGridView grid, DataTable source)
        {
            List<int> selectedRowsIndexes = new List<int>();
            int currentRowIndex = 0;
            if (grid.CurrentRow != null)
                currentRowIndex = grid.CurrentRow.Index;
            foreach (DataGridViewRow row in grid.SelectedRows)
            {
                selectedRowsIndexes.Add(row.Index);
            }

            // Rebinding resets the selection, which is why the indexes and the current row were
            // captured above.
            grid.DataSource = source;

            if (grid.RowCount == 0 || grid.RowCount == 1)
                return;

            if (selectedRowsIndexes.Count > 0)
            {
                if (selectedRowsIndexes.Min() >= grid.RowCount)
                    return;

                // Clears the row the binding selected by default, so only the restored rows remain
                // selected.
                grid.CurrentRow.Selected = false;
            }

            // Example: rows 2 and 5 were selected with row 5 current, and the new source has 4
            // rows. Row 2 is reselected, row 5 is skipped, lastRestoredIndex becomes 2, and
            // because 5 is not below 4 the current cell moves to row 2.
            int lastRestoredIndex = 0;
            foreach (int rowIndex in selectedRowsIndexes)
            {
                if (rowIndex < grid.RowCount)
                {
                    grid.Rows[rowIndex].Selected = true;
                    lastRestoredIndex = rowIndex;
                }

            }
            // When nothing was selected, both indexes keep their default of 0, so the current cell
            // falls back to the first row.
            if (currentRowIndex < grid.RowCount)
                grid.CurrentCell = grid[0, currentRowIndex];
            else
                grid.CurrentCell = grid[0, lastRestoredIndex];
        }

        /// <summary>
        /// Fills the database combo with an "all" entry at index 0 followed by each content
        /// database name, and selects that first entry. Items are appended without clearing, so a
        /// second call would list every database twice; Load calls it once.
        /// </summary>
        private void DatabasesComboboxBind()
        {
            List<SPContentDatabase> dbList = MLMissingObjectsInfo.GetDatabases();
            databaseCmbBx.Items.Add(CommonStrings.All);
            foreach (string n in dbList.Select(db => db.Name))
            {
                databaseCmbBx.Items.Add(n);
            }
            databaseCmbBx.SelectedIndex = 0;
        }

        private void refreshOverall_Click(object sender, EventArgs e)
        {
            UpdateOverallGrid();
        }

        private void refreshJobs_Click(object sender, EventArgs e)
        {
            UpdateJobsGridView();
        }

        /// <summary>
        /// Does nothing when no job row is selected; otherwise it passes the selected job names as
        /// the worker argument and marks the timer jobs tab as loading.
        /// </summary>
        private void showHistoryJobs_click(object sender, EventArgs e)
        {
            List<string> jobNames = GetSelectedJobsNames();
            if (jobNames.Count == 0)
            {
                return;
            }
            ActivateTimerJobsLoading();
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(history_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(history_RunWorkerCompleted);
            bgWorker.RunWorkerAsync(jobNames);
        }

        /// <summary>
        /// Runs synchronously on the UI thread: each selected job is looked up by title and
        /// enabled, and then the grid is reloaded to show the new state.
        /// </summary>
        private void enableJobs_Click(object sender, EventArgs e)
        {
            foreach (string item in GetSelectedJobsNames())
            {
                MLJobsInfo.EnableJob(MLJobsInfo.GetJobDefByTitle(item), true);
            }

            UpdateJobsGridView();
        }

        /// <summary>
        /// Mirrors enableJobs_Click, passing false to disable each selected job, then reloads the
        /// grid.
        /// </summary>
        private void disableJobs_Click(object sender, EventArgs e)
        {
            foreach (string item in GetSelectedJobsNames())
            {
                MLJobsInfo.EnableJob(MLJobsInfo.GetJobDefByTitle(item), false);
            }

            UpdateJobsGridView();
        }

        /// <summary>
        /// Jobs that cannot be found by title, or that are disabled, are skipped without any
        /// message; the rest are asked to run now, and then the grid is reloaded.
        /// </summary>
        private void runNowJobs_click(object sender, EventArgs e)
        {
            foreach (string item in GetSelectedJobsNames())
            {
                SPJobDefinition jobDef = MLJobsInfo.GetJobDefByTitle(item);
                if (jobDef == null || jobDef.IsDisabled)
                {
                    continue;
                }
                jobDef.RunNow();
            }

            UpdateJobsGridView();
        }

        private void retractWebConfMods_Click(object sender, EventArgs e)
        {
            ActivateWebConfModsLoading(InterfaceStrings.RetractWebConfModsMsg);
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(retractWebMods_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(retractWebMods_RunWorkerCompleted);
            bgWorker.RunWorkerAsync();
            // The button is disabled after the worker starts, so it cannot be clicked again while
            // the retraction is running.
            retractWebConfMods.Enabled = false;
        }

        private void DeployWebConfMods_Click(object sender, EventArgs e)
        {
            ActivateWebConfModsLoading(InterfaceStrings.DeployWebConfigModsMsg);
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(deployWebMods_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(deployWebMods_RunWorkerCompleted);
            bgWorker.RunWorkerAsync();
            // The button is disabled in the same way as the retract button, so a second deployment
            // cannot start while this one runs.
            DeployWebConfMods.Enabled = false;
        }

        /// <summary>
        /// Reloads both missing-object lists, missing features first and then missing web parts.
        /// </summary>
        private void analyze_Click(object sender, EventArgs e)
        {
            UpdateMissingFeatures();
            UpdateMissingWebParts();
        }

        private void removeMissingFeauteres_Click(object sender, EventArgs e)
        {
            List<CheckedListItemFeatureReference> selectedFeatures = new List<CheckedListItemFeatureReference>();
            // The checked items are copied into a new list, so the worker gets its own collection
            // instead of the control's live CheckedItems.
            foreach (CheckedListItemFeatureReference item in missingFeauteresChkLstBx.CheckedItems)
            {
                selectedFeatures.Add(item);
            }
            // With nothing checked, a message is shown and no worker is started.
            if (selectedFeatures.Count == 0)
            {
                MessageBox.Show(InterfaceStrings.SelectFeatureToRemoveMsg, this.Text);
                return;
            }

            ActivateMissingLoading(InterfaceStrings.RemoveMissingFeaturesMsg);
            BackgroundWorker bgWorker = new BackgroundWorker();

            bgWorker.DoWork += new DoWorkEventHandler(removeMissingFeat_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(removeMissingFeat_RunWorkerCompleted);
            bgWorker.RunWorkerAsync(selectedFeatures);
            removeMissingFeauteres.Enabled = false;
        }

        private void removeMissingWebparts_Click(object sender, EventArgs e)
        {
            List<CheckedListItemWebPartReference> selectedWebparts = new List<CheckedListItemWebPartReference>();
            // Checked web parts are copied into their own list for the worker, the same way as
            // features in removeMissingFeauteres_Click.
            foreach (CheckedListItemWebPartReference item in missingWebpartsChkLstBx.CheckedItems)
            {
                selectedWebparts.Add(item);
            }
            if (selectedWebparts.Count == 0)
            {
                MessageBox.Show(InterfaceStrings.SelectWebpartToRemoveMsg, this.Text);
                return;
            }

            ActivateMissingLoading(InterfaceStrings.RemoveMissingWebpartsMsg);
            BackgroundWorker bgWorker = new BackgroundWorker();

            bgWorker.DoWork += new DoWorkEventHandler(removeMissingWebParts_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(removeMissingWebParts_RunWorkerCompleted);
            bgWorker.RunWorkerAsync(selectedWebparts);
            removeMissingWebparts.Enabled = false;
        }

        private void GetLogBtn_Click(object sender, EventArgs e)
        {
            // The worker reads the log arguments by position: from, to, then level. The order in
            // which they are added below has to match.
            List<Object> args = new List<Object>();
            GetLogBtn.Enabled = false;
            // Clears the grid first so old log rows are not shown while the new query runs.
            ulsLogDataGridView.DataSource = null;
            args.Add(LogFrom.Value);
            args.Add(LogTo.Value);
            // Turns the selected name back into the enum; this throws if no level is selected.
            args.Add(Enum.Parse(typeof(MLULSLogsInfo.MsgLevel), levelCmbBx.SelectedValue.ToString()));
            BackgroundWorker bgWorker = new BackgroundWorker();

            bgWorker.DoWork += new DoWorkEventHandler(bgWorker_ulsLog_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_ulsLog_RunWorkerCompleted);
            bgWorker.RunWorkerAsync(args);
            ActivateUlsLoading();
        }

        /// <summary>
        /// Checks every item in both missing-object lists, features and web parts alike.
        /// </summary>
        private void selectAllMissing_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < missingFeauteresChkLstBx.Items.Count; i++)
            {
                missingFeauteresChkLstBx.SetItemChecked(i, true);
            }
            for (int i = 0; i < missingWebpartsChkLstBx.Items.Count; i++)
            {
                missingWebpartsChkLstBx.SetItemChecked(i, true);
            }
        }

        /// <summary>
        /// Unchecks every item in both missing-object lists.
        /// </summary>
        private void unselectAllMissing_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < missingFeauteresChkLstBx.Items.Count; i++)
            {
                missingFeauteresChkLstBx.SetItemChecked(i, false);
            }
            for (int i = 0; i < missingWebpartsChkLstBx.Items.Count; i++)
            {
                missingWebpartsChkLstBx.SetItemChecked(i, false);
            }
        }

        private void refreshSites_Click(object sender, EventArgs e)
        {
            UpdateSitesAndFeaturesChkBxLst(null);
        }

        private void selectAllSites_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < sitesAndFeatureChkBxLst.Items.Count; i++)
            {
                sitesAndFeatureChkBxLst.SetItemChecked(i, true);
            }
        }

        private void unselectAllSites_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < sitesAndFeatureChkBxLst.Items.Count; i++)
            {
                sitesAndFeatureChkBxLst.SetItemChecked(i, false);
            }
        }

        /// <summary>
        /// Sends only the sites whose checked state differs from their current feature state.
        /// Example: site A has the feature and is still checked, so it is left out; site B has it
        /// but is unchecked, so it maps to false; site C lacks it but is checked, so it maps to
        /// true. Even an empty dictionary still starts the worker.
        /// </summary>
        private void applyFeatures_Click(object sender, EventArgs e)
        {
            ActivateSiteCollectionLoading(InterfaceStrings.ApplyFeatureForSitesMsg);
            applyFeatures.Enabled = false;
            Dictionary<Guid, bool> siteFeatureChanges = new Dictionary<Guid, bool>();

            for (int i = 0; i < sitesAndFeatureChkBxLst.Items.Count; i++)
            {
                SiteFeatureStatus currentItem = (SiteFeatureStatus)sitesAndFeatureChkBxLst.Items[i];
                Guid siteId = currentItem.SiteId;
                bool featureStatus = sitesAndFeatureChkBxLst.CheckedIndices.Contains(i);

                if (currentItem.HasFeature != featureStatus)
                {
                    // Dictionary.Add throws ArgumentException if two list items share a SiteId.
                    siteFeatureChanges.Add(siteId, featureStatus);
                }
            }

            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(applySiteFeat_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(applySiteFeat_RunWorkerCompleted);
            bgWorker.RunWorkerAsync(siteFeatureChanges);
        }

        private void generateReport_Click(object sender, EventArgs e)
        {
            // Every report part is added, with unchecked parts mapped to false rather than left
            // out, so the worker receives all eight keys.
            Dictionary<ReportPart, bool> reportParts = new Dictionary<ReportPart, bool>();

            reportParts.Add(ReportPart.General, generalInfoChkBx.Checked);
            reportParts.Add(ReportPart.Policies, policiesChkBx.Checked);
            reportParts.Add(ReportPart.Jobs, timerJobsChkBx.Checked);
            reportParts.Add(ReportPart.WebconfigModifications, webConfModsChkBx.Checked);
            reportParts.Add(ReportPart.Missings, missingChkBx.Checked);
            reportParts.Add(ReportPart.SitesAndFeatures, sitesChkBx.Checked);
            reportParts.Add(ReportPart.UlsLogs, ulsLogsChkBx.Checked);
            reportParts.Add(ReportPart.InstallationCheck, installationReportChkBx.Checked);

            BackgroundWorker bgWorker = new BackgroundWorker();

            bgWorker.DoWork += new DoWorkEventHandler(reportWorker_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(reportWorker_RunWorkerCompleted);
            bgWorker.ProgressChanged += new ProgressChangedEventHandler(reportWorker_ProgressChanged);
            // Progress reporting is enabled so reportWorker_ProgressChanged can show the name of
            // the part being prepared.
            bgWorker.WorkerReportsProgress = true;
            bgWorker.RunWorkerAsync(reportParts);
            ActivateReportLoading();
        }

        /// <summary>
        /// Runs on the UI thread for each progress report. It formats the stage name carried in
        /// UserState, stores the text in lastReportOp and shows it on the overlay over the report
        /// tab.
        /// </summary>
        private void reportWorker_ProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            lastReportOp = string.Format("Preparing report: {0}", e.UserState.ToString());
            ShowLoadingForm(ReportTab, lastReportOp);
        }

        /// <summary>
        /// The report date range can only be edited while the ULS log part is checked; unchecking
        /// it disables both pickers.
        /// </summary>
        private void ulsLogsChkBx_CheckedChanged(object sender, EventArgs e)
        {
            if (ulsLogsChkBx.Checked)
            {
                reportFrom.Enabled = true;
                reportTo.Enabled = true;
            }
            else
            {
                reportFrom.Enabled = false;
                reportTo.Enabled = false;
            }
        }

        /// <summary>
        /// Rebuilds the general info grid from scratch. It recreates the columns named Attribute
        /// and Value, which bg_ProgressChanged looks up by name. It then starts a worker whose
        /// progress reports each add one row.
        /// </summary>
        public void UpdateOverallGrid()
        {
            overallGridView.Rows.Clear();
            overallGridView.Columns.Clear();
            overallGridView.Columns.Add("Attribute", CommonStrings.GnrlInfTblAttribute);
            overallGridView.Columns.Add("Value", CommonStrings.GnrlInfTblValue);

            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(bg_overallGrid_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bg_overallGrid_RunWorkerCompleted);
            // Rows are added through ProgressChanged, which BackgroundWorker raises on the thread
            // that started it, so the grid is only changed on the UI thread.
            bgWorker.ProgressChanged += new ProgressChangedEventHandler(bg_ProgressChanged);
            bgWorker.WorkerReportsProgress = true;
            bgWorker.RunWorkerAsync();
            ActivateGeneralLoading();
        }

        /// <summary>
        /// Each progress report must carry a KeyValuePair&lt;string, string&gt; in UserState; any
        /// other type makes the cast throw InvalidCastException. The key becomes the attribute cell
        /// and the value becomes the value cell of a new row.
        /// </summary>
        private void bg_ProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            KeyValuePair<string, string> attributeValuePair = (KeyValuePair<string, string>)e.UserState;

            int index = overallGridView.Rows.Add();
            DataGridViewRow row = overallGridView.Rows[index];
            row.Cells["Attribute"].Value = attributeValuePair.Key;
            row.Cells["Value"].Value = attributeValuePair.Value;
        }

        /// <summary>
        /// Starts the jobs query on a worker with no argument and marks the timer jobs tab as
        /// loading; the grid itself is filled in the completion handler.
        /// </summary>
        private void UpdateJobsGridView()
        {
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(jobs_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(jobs_RunWorkerCompleted);
            bgWorker.RunWorkerAsync();

            ActivateTimerJobsLoading();
        }
    }
}
