using System.Drawing;
using System.Windows.Forms;

namespace DradeNo
{
    partial class MainForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.mainTab = new TabControl();
            this.GeneralInfoTab = new TabPage();
            this.TimerJobsTab = new TabPage();
            this.PoliciesTab = new TabPage();
            this.UlsLogTab = new TabPage();
            this.WebConfigTab = new TabPage();
            this.MissingsTab = new TabPage();
            this.DeploymentTab = new TabPage();
            this.InstallCheckerTab = new TabPage();
            this.ReportTab = new TabPage();
            this.CustomReportsTab = new TabPage();
            this.tableLayoutPanel8 = new TableLayoutPanel();
            this.GeneralInfoLbl = new Label();
            this.overallGridView = new DataGridView();
            this.refreshOverall = new Button();
            this.popularQueueBtn = new Button();
            this.dbQueriesToCsv = new Button();
            this.encryptBtn = new Button();
            this.activateTimerBtn = new Button();
            this.databasesBtn = new Button();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.timerJobsLbl = new Label();
            this.jobsDtGrdVw = new DataGridView();
            this.refreshJobs = new Button();
            this.enableJobs = new Button();
            this.disableJobs = new Button();
            this.runNowJobs = new Button();
            this.showHistoryJobs = new Button();
            this.recreateJob = new Button();
            this.changeServerBtn = new Button();
            this.button1 = new Button();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.policiesLbl = new Label();
            this.hidedDataTypesLbl = new Label();
            this.globalPoliciesLbl = new Label();
            this.dataTypesPermissions = new CheckedListBox();
            this.othersPermissionsDataGridView = new DataGridView();
            this.disabledReportsLbl = new Label();
            this.label2 = new Label();
            this.disabledReports = new ListBox();
            this.globalFiltersGrd = new DataGridView();
            this.tableLayoutPanel4 = new TableLayoutPanel();
            this.ulsLogLbl = new Label();
            this.fromLogLbl = new Label();
            this.LogFrom = new DateTimePicker();
            this.toLogLbl = new Label();
            this.LogTo = new DateTimePicker();
            this.levelCmbBx = new ComboBox();
            this.GetLogBtn = new Button();
            this.ulsLogDataGridView = new DataGridView();
            this.webConfigMainPanel = new TableLayoutPanel();
            this.webConfModLbl = new Label();
            this.GlobalWcRb = new RadioButton();
            this.manualWcRb = new RadioButton();
            this.globalWebConfLayout = new TableLayoutPanel();
            this.mapilabWebConfLbl = new Label();
            this.webConfigModifications = new DataGridView();
            this.DeployWebConfMods = new Button();
            this.retractWebConfMods = new Button();
            this.retractSelected = new Button();
            this.manualWebConfLayout = new TableLayoutPanel();
            this.label1 = new Label();
            this.manualWebConfigGrid = new DataGridView();
            this.RefreshManualWebConfBtn = new Button();
            this.manualWcApply = new Button();
            this.ManualWcRemove = new Button();
            this.tableLayoutPanel5 = new TableLayoutPanel();
            this.missingsLbl = new Label();
            this.tableLayoutPanel6 = new TableLayoutPanel();
            this.databaseLbl = new Label();
            this.databaseCmbBx = new ComboBox();
            this.analyze = new Button();
            this.selectAllMissing = new Button();
            this.unselectAllMissing = new Button();
            this.missingFeaturesLbl = new Label();
            this.missingWebpartLbl = new Label();
            this.missingFeauteresChkLstBx = new CheckedListBox();
            this.missingWebpartsChkLstBx = new CheckedListBox();
            this.removeMissingFeauteres = new Button();
            this.removeMissingWebparts = new Button();
            this.tableLayoutPanel7 = new TableLayoutPanel();
            this.deploymentLbl = new Label();
            this.siteCollectionsLbl = new Label();
            this.sitesAndFeatureChkBxLst = new CheckedListBox();
            this.refreshSites = new Button();
            this.selectAllSites = new Button();
            this.unselectAllSites = new Button();
            this.filterSitesBtn = new Button();
            this.applyFeatures = new Button();
            this.tableLayoutPanel10 = new TableLayoutPanel();
            this.installationInfo = new Label();
            this.installationGrid = new DataGridView();
            this.installationCheck = new Button();
            this.tableLayoutPanel9 = new TableLayoutPanel();
            this.reportLbl = new Label();
            this.reportIncludeLbl = new Label();
            this.generalInfoChkBx = new CheckBox();
            this.timerJobsChkBx = new CheckBox();
            this.policiesChkBx = new CheckBox();
            this.webConfModsChkBx = new CheckBox();
            this.missingChkBx = new CheckBox();
            this.sitesChkBx = new CheckBox();
            this.installationReportChkBx = new CheckBox();
            this.ulsLogsChkBx = new CheckBox();
            this.label19 = new Label();
            this.reportFrom = new DateTimePicker();
            this.label20 = new Label();
            this.reportTo = new DateTimePicker();
            this.generateReport = new Button();
            this.tableLayoutPanel11 = new TableLayoutPanel();
            this.customReportsGrid = new DataGridView();
            this.NewCustomReportBtn = new Button();
            this.EditCustomReportBtn = new Button();
            this.button2 = new Button();
            this.RemoveCustomReportBtn = new Button();
            this.ExportCustomReportsBtn = new Button();
            this.ImportCustomReportsBtn = new Button();
            this.CustomReportsRefreshBtn = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.mainTab.SuspendLayout();
            this.GeneralInfoTab.SuspendLayout();
            this.TimerJobsTab.SuspendLayout();
            this.PoliciesTab.SuspendLayout();
            this.UlsLogTab.SuspendLayout();
            this.WebConfigTab.SuspendLayout();
            this.MissingsTab.SuspendLayout();
            this.DeploymentTab.SuspendLayout();
            this.InstallCheckerTab.SuspendLayout();
            this.ReportTab.SuspendLayout();
            this.CustomReportsTab.SuspendLayout();
            this.tableLayoutPanel8.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.webConfigMainPanel.SuspendLayout();
            this.globalWebConfLayout.SuspendLayout();
            this.manualWebConfLayout.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            this.tableLayoutPanel10.SuspendLayout();
            this.tableLayoutPanel9.SuspendLayout();
            this.tableLayoutPanel11.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.overallGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.jobsDtGrdVw)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.othersPermissionsDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.globalFiltersGrd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ulsLogDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.webConfigModifications)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.manualWebConfigGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.installationGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.customReportsGrid)).BeginInit();
            this.SuspendLayout();
            // tableLayoutPanel1
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.mainTab, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // mainTab
            this.mainTab.Controls.Add(this.GeneralInfoTab);
            this.mainTab.Controls.Add(this.TimerJobsTab);
            this.mainTab.Controls.Add(this.PoliciesTab);
            this.mainTab.Controls.Add(this.UlsLogTab);
            this.mainTab.Controls.Add(this.WebConfigTab);
            this.mainTab.Controls.Add(this.MissingsTab);
            this.mainTab.Controls.Add(this.DeploymentTab);
            this.mainTab.Controls.Add(this.InstallCheckerTab);
            this.mainTab.Controls.Add(this.ReportTab);
            this.mainTab.Controls.Add(this.CustomReportsTab);
            this.mainTab.Dock = DockStyle.Fill;
            this.mainTab.Name = "mainTab";
            this.mainTab.SelectedIndexChanged += new System.EventHandler(this.mainTab_SelectedIndexChanged);
            // GeneralInfoTab
            this.GeneralInfoTab.Controls.Add(this.tableLayoutPanel8);
            this.GeneralInfoTab.Name = "GeneralInfoTab";
            this.GeneralInfoTab.Padding = new Padding(3);
            // TimerJobsTab
            this.TimerJobsTab.Controls.Add(this.tableLayoutPanel2);
            this.TimerJobsTab.Name = "TimerJobsTab";
            this.TimerJobsTab.Padding = new Padding(3);
            // PoliciesTab
            this.PoliciesTab.Controls.Add(this.tableLayoutPanel3);
            this.PoliciesTab.Name = "PoliciesTab";
            this.PoliciesTab.Padding = new Padding(3);
            // UlsLogTab
            this.UlsLogTab.Controls.Add(this.tableLayoutPanel4);
            this.UlsLogTab.Name = "UlsLogTab";
            this.UlsLogTab.Padding = new Padding(3);
            // WebConfigTab
            this.WebConfigTab.Controls.Add(this.webConfigMainPanel);
            this.WebConfigTab.Name = "WebConfigTab";
            this.WebConfigTab.Padding = new Padding(3);
            // MissingsTab
            this.MissingsTab.Controls.Add(this.tableLayoutPanel5);
            this.MissingsTab.Name = "MissingsTab";
            this.MissingsTab.Padding = new Padding(3);
            // DeploymentTab
            this.DeploymentTab.Controls.Add(this.tableLayoutPanel7);
            this.DeploymentTab.Name = "DeploymentTab";
            this.DeploymentTab.Padding = new Padding(3);
            // InstallCheckerTab
            this.InstallCheckerTab.Controls.Add(this.tableLayoutPanel10);
            this.InstallCheckerTab.Name = "InstallCheckerTab";
            this.InstallCheckerTab.Padding = new Padding(3);
            // ReportTab
            this.ReportTab.Controls.Add(this.tableLayoutPanel9);
            this.ReportTab.Name = "ReportTab";
            this.ReportTab.Padding = new Padding(3);
            this.ReportTab.Text = "Report";
            // CustomReportsTab
            this.CustomReportsTab.Controls.Add(this.tableLayoutPanel11);
            this.CustomReportsTab.Name = "CustomReportsTab";
            this.CustomReportsTab.Padding = new Padding(3);
            this.CustomReportsTab.Text = "Custom reports";
            // tableLayoutPanel8
            this.tableLayoutPanel8.ColumnCount = 7;
            this.tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            this.tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            this.tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            this.tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            this.tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            this.tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            this.tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel8.Controls.Add(this.GeneralInfoLbl, 0, 0);
            this.tableLayoutPanel8.Controls.Add(this.overallGridView, 0, 1);
            this.tableLayoutPanel8.Controls.Add(this.refreshOverall, 0, 2);
            this.tableLayoutPanel8.Controls.Add(this.popularQueueBtn, 1, 2);
            this.tableLayoutPanel8.Controls.Add(this.dbQueriesToCsv, 2, 2);
            this.tableLayoutPanel8.Controls.Add(this.encryptBtn, 3, 2);
            this.tableLayoutPanel8.Controls.Add(this.activateTimerBtn, 4, 2);
            this.tableLayoutPanel8.Controls.Add(this.databasesBtn, 5, 2);
            this.tableLayoutPanel8.Dock = DockStyle.Fill;
            this.tableLayoutPanel8.Name = "tableLayoutPanel8";
            this.tableLayoutPanel8.RowCount = 3;
            this.tableLayoutPanel8.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel8.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel8.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            // GeneralInfoLbl
            this.GeneralInfoLbl.AutoSize = false;
            this.GeneralInfoLbl.Dock = DockStyle.Fill;
            this.tableLayoutPanel8.SetColumnSpan(this.GeneralInfoLbl, 7);
            this.GeneralInfoLbl.Name = "GeneralInfoLbl";
            this.GeneralInfoLbl.TextAlign = ContentAlignment.MiddleLeft;
            // overallGridView
            this.overallGridView.AllowUserToAddRows = false;
            this.overallGridView.AllowUserToDeleteRows = false;
            this.overallGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.overallGridView.Dock = DockStyle.Fill;
            this.tableLayoutPanel8.SetColumnSpan(this.overallGridView, 7);
            this.overallGridView.Name = "overallGridView";
            this.overallGridView.ReadOnly = true;
            // refreshOverall
            this.refreshOverall.Dock = DockStyle.Fill;
            this.refreshOverall.Name = "refreshOverall";
            this.refreshOverall.Click += new System.EventHandler(this.refreshOverall_Click);
            // popularQueueBtn
            this.popularQueueBtn.Dock = DockStyle.Fill;
            this.popularQueueBtn.Name = "popularQueueBtn";
            this.popularQueueBtn.Click += new System.EventHandler(this.popularQueueBtn_Click);
            // dbQueriesToCsv
            this.dbQueriesToCsv.Dock = DockStyle.Fill;
            this.dbQueriesToCsv.Name = "dbQueriesToCsv";
            this.dbQueriesToCsv.Text = "Active queries to CSV";
            this.dbQueriesToCsv.Click += new System.EventHandler(this.dbQueriesToCsv_Click);
            // encryptBtn
            this.encryptBtn.Dock = DockStyle.Fill;
            this.encryptBtn.Name = "encryptBtn";
            this.encryptBtn.Text = "Encrypt users...";
            this.encryptBtn.Click += new System.EventHandler(this.encryptBtn_Click);
            // activateTimerBtn
            this.activateTimerBtn.Dock = DockStyle.Fill;
            this.activateTimerBtn.Name = "activateTimerBtn";
            this.activateTimerBtn.Text = "Activate timer instances";
            this.activateTimerBtn.Click += new System.EventHandler(this.activateTimerBtn_Click);
            // databasesBtn
            this.databasesBtn.Dock = DockStyle.Fill;
            this.databasesBtn.Name = "databasesBtn";
            this.databasesBtn.Text = "Databases...";
            this.databasesBtn.Click += new System.EventHandler(this.databasesBtn_Click);
            // tableLayoutPanel2
            this.tableLayoutPanel2.ColumnCount = 8;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 12.5F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 12.5F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 12.5F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 12.5F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 12.5F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 12.5F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 12.5F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 12.5F));
            this.tableLayoutPanel2.Controls.Add(this.timerJobsLbl, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.jobsDtGrdVw, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.refreshJobs, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.enableJobs, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.disableJobs, 2, 2);
            this.tableLayoutPanel2.Controls.Add(this.runNowJobs, 3, 2);
            this.tableLayoutPanel2.Controls.Add(this.showHistoryJobs, 4, 2);
            this.tableLayoutPanel2.Controls.Add(this.recreateJob, 5, 2);
            this.tableLayoutPanel2.Controls.Add(this.changeServerBtn, 6, 2);
            this.tableLayoutPanel2.Controls.Add(this.button1, 7, 2);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            // timerJobsLbl
            this.timerJobsLbl.AutoSize = false;
            this.timerJobsLbl.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.SetColumnSpan(this.timerJobsLbl, 8);
            this.timerJobsLbl.Name = "timerJobsLbl";
            this.timerJobsLbl.TextAlign = ContentAlignment.MiddleLeft;
            // jobsDtGrdVw
            this.jobsDtGrdVw.AllowUserToAddRows = false;
            this.jobsDtGrdVw.AllowUserToDeleteRows = false;
            this.jobsDtGrdVw.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.SetColumnSpan(this.jobsDtGrdVw, 8);
            this.jobsDtGrdVw.Name = "jobsDtGrdVw";
            this.jobsDtGrdVw.ReadOnly = true;
            this.jobsDtGrdVw.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // refreshJobs
            this.refreshJobs.Dock = DockStyle.Fill;
            this.refreshJobs.Name = "refreshJobs";
            this.refreshJobs.Click += new System.EventHandler(this.refreshJobs_Click);
            // enableJobs
            this.enableJobs.Dock = DockStyle.Fill;
            this.enableJobs.Name = "enableJobs";
            this.enableJobs.Click += new System.EventHandler(this.enableJobs_Click);
            // disableJobs
            this.disableJobs.Dock = DockStyle.Fill;
            this.disableJobs.Name = "disableJobs";
            this.disableJobs.Click += new System.EventHandler(this.disableJobs_Click);
            // runNowJobs
            this.runNowJobs.Dock = DockStyle.Fill;
            this.runNowJobs.Name = "runNowJobs";
            this.runNowJobs.Click += new System.EventHandler(this.runNowJobs_click);
            // showHistoryJobs
            this.showHistoryJobs.Dock = DockStyle.Fill;
            this.showHistoryJobs.Name = "showHistoryJobs";
            this.showHistoryJobs.Click += new System.EventHandler(this.showHistoryJobs_click);
            // recreateJob
            this.recreateJob.Dock = DockStyle.Fill;
            this.recreateJob.Name = "recreateJob";
            this.recreateJob.Text = "Recreate";
            this.recreateJob.Click += new System.EventHandler(this.recreateJob_Click);
            // changeServerBtn
            this.changeServerBtn.Dock = DockStyle.Fill;
            this.changeServerBtn.Name = "changeServerBtn";
            this.changeServerBtn.Text = "Change server...";
            this.changeServerBtn.Click += new System.EventHandler(this.changeServerBtn_Click);
            // button1
            this.button1.Dock = DockStyle.Fill;
            this.button1.Name = "button1";
            this.button1.Text = "Last run logs to ZIP";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // tableLayoutPanel3
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel3.Controls.Add(this.policiesLbl, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.hidedDataTypesLbl, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.globalPoliciesLbl, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.dataTypesPermissions, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.othersPermissionsDataGridView, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.disabledReportsLbl, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.label2, 1, 3);
            this.tableLayoutPanel3.Controls.Add(this.disabledReports, 0, 4);
            this.tableLayoutPanel3.Controls.Add(this.globalFiltersGrd, 1, 4);
            this.tableLayoutPanel3.Dock = DockStyle.Fill;
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 5;
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel3.Paint += new PaintEventHandler(this.tableLayoutPanel3_Paint);
            // policiesLbl
            this.policiesLbl.AutoSize = false;
            this.policiesLbl.Dock = DockStyle.Fill;
            this.tableLayoutPanel3.SetColumnSpan(this.policiesLbl, 2);
            this.policiesLbl.Name = "policiesLbl";
            this.policiesLbl.TextAlign = ContentAlignment.MiddleLeft;
            // hidedDataTypesLbl
            this.hidedDataTypesLbl.AutoSize = false;
            this.hidedDataTypesLbl.Dock = DockStyle.Fill;
            this.hidedDataTypesLbl.Name = "hidedDataTypesLbl";
            this.hidedDataTypesLbl.TextAlign = ContentAlignment.MiddleLeft;
            // globalPoliciesLbl
            this.globalPoliciesLbl.AutoSize = false;
            this.globalPoliciesLbl.Dock = DockStyle.Fill;
            this.globalPoliciesLbl.Name = "globalPoliciesLbl";
            this.globalPoliciesLbl.TextAlign = ContentAlignment.MiddleLeft;
            // dataTypesPermissions
            this.dataTypesPermissions.Dock = DockStyle.Fill;
            this.dataTypesPermissions.IntegralHeight = false;
            this.dataTypesPermissions.Name = "dataTypesPermissions";
            // othersPermissionsDataGridView
            this.othersPermissionsDataGridView.AllowUserToAddRows = false;
            this.othersPermissionsDataGridView.AllowUserToDeleteRows = false;
            this.othersPermissionsDataGridView.Dock = DockStyle.Fill;
            this.othersPermissionsDataGridView.Name = "othersPermissionsDataGridView";
            this.othersPermissionsDataGridView.ReadOnly = true;
            // disabledReportsLbl
            this.disabledReportsLbl.AutoSize = false;
            this.disabledReportsLbl.Dock = DockStyle.Fill;
            this.disabledReportsLbl.Name = "disabledReportsLbl";
            this.disabledReportsLbl.TextAlign = ContentAlignment.MiddleLeft;
            // label2
            this.label2.AutoSize = false;
            this.label2.Dock = DockStyle.Fill;
            this.label2.Name = "label2";
            this.label2.Text = "Global data collection filters:";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // disabledReports
            this.disabledReports.Dock = DockStyle.Fill;
            this.disabledReports.IntegralHeight = false;
            this.disabledReports.Name = "disabledReports";
            // globalFiltersGrd
            this.globalFiltersGrd.AllowUserToAddRows = false;
            this.globalFiltersGrd.AllowUserToDeleteRows = false;
            this.globalFiltersGrd.Dock = DockStyle.Fill;
            this.globalFiltersGrd.Name = "globalFiltersGrd";
            this.globalFiltersGrd.ReadOnly = true;
            // tableLayoutPanel4
            this.tableLayoutPanel4.ColumnCount = 7;
            this.tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            this.tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170F));
            this.tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            this.tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170F));
            this.tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            this.tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130F));
            this.tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel4.Controls.Add(this.ulsLogLbl, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.fromLogLbl, 0, 1);
            this.tableLayoutPanel4.Controls.Add(this.LogFrom, 1, 1);
            this.tableLayoutPanel4.Controls.Add(this.toLogLbl, 2, 1);
            this.tableLayoutPanel4.Controls.Add(this.LogTo, 3, 1);
            this.tableLayoutPanel4.Controls.Add(this.levelCmbBx, 4, 1);
            this.tableLayoutPanel4.Controls.Add(this.GetLogBtn, 5, 1);
            this.tableLayoutPanel4.Controls.Add(this.ulsLogDataGridView, 0, 2);
            this.tableLayoutPanel4.Dock = DockStyle.Fill;
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 3;
            this.tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // ulsLogLbl
            this.ulsLogLbl.AutoSize = false;
            this.ulsLogLbl.Dock = DockStyle.Fill;
            this.tableLayoutPanel4.SetColumnSpan(this.ulsLogLbl, 7);
            this.ulsLogLbl.Name = "ulsLogLbl";
            this.ulsLogLbl.TextAlign = ContentAlignment.MiddleLeft;
            // fromLogLbl
            this.fromLogLbl.AutoSize = false;
            this.fromLogLbl.Dock = DockStyle.Fill;
            this.fromLogLbl.Name = "fromLogLbl";
            this.fromLogLbl.TextAlign = ContentAlignment.MiddleLeft;
            // LogFrom
            this.LogFrom.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.LogFrom.Name = "LogFrom";
            // toLogLbl
            this.toLogLbl.AutoSize = false;
            this.toLogLbl.Dock = DockStyle.Fill;
            this.toLogLbl.Name = "toLogLbl";
            this.toLogLbl.TextAlign = ContentAlignment.MiddleLeft;
            // LogTo
            this.LogTo.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.LogTo.Name = "LogTo";
            this.LogTo.ValueChanged += new System.EventHandler(this.LogTo_ValueChanged);
            // levelCmbBx
            this.levelCmbBx.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.levelCmbBx.DropDownStyle = ComboBoxStyle.DropDownList;
            this.levelCmbBx.Name = "levelCmbBx";
            // GetLogBtn
            this.GetLogBtn.Dock = DockStyle.Fill;
            this.GetLogBtn.Name = "GetLogBtn";
            this.GetLogBtn.Click += new System.EventHandler(this.GetLogBtn_Click);
            // ulsLogDataGridView
            this.ulsLogDataGridView.AllowUserToAddRows = false;
            this.ulsLogDataGridView.AllowUserToDeleteRows = false;
            this.ulsLogDataGridView.Dock = DockStyle.Fill;
            this.tableLayoutPanel4.SetColumnSpan(this.ulsLogDataGridView, 7);
            this.ulsLogDataGridView.Name = "ulsLogDataGridView";
            this.ulsLogDataGridView.ReadOnly = true;
            // webConfigMainPanel
            this.webConfigMainPanel.ColumnCount = 2;
            this.webConfigMainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.webConfigMainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 0F));
            this.webConfigMainPanel.Controls.Add(this.webConfModLbl, 0, 0);
            this.webConfigMainPanel.Controls.Add(this.GlobalWcRb, 0, 1);
            this.webConfigMainPanel.Controls.Add(this.manualWcRb, 0, 2);
            this.webConfigMainPanel.Controls.Add(this.globalWebConfLayout, 0, 3);
            this.webConfigMainPanel.Controls.Add(this.manualWebConfLayout, 1, 3);
            this.webConfigMainPanel.Dock = DockStyle.Fill;
            this.webConfigMainPanel.Name = "webConfigMainPanel";
            this.webConfigMainPanel.RowCount = 4;
            this.webConfigMainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.webConfigMainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.webConfigMainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.webConfigMainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // webConfModLbl
            this.webConfModLbl.AutoSize = false;
            this.webConfModLbl.Dock = DockStyle.Fill;
            this.webConfigMainPanel.SetColumnSpan(this.webConfModLbl, 2);
            this.webConfModLbl.Name = "webConfModLbl";
            this.webConfModLbl.TextAlign = ContentAlignment.MiddleLeft;
            // GlobalWcRb
            this.GlobalWcRb.Checked = true;
            this.GlobalWcRb.Dock = DockStyle.Fill;
            this.webConfigMainPanel.SetColumnSpan(this.GlobalWcRb, 2);
            this.GlobalWcRb.Name = "GlobalWcRb";
            this.GlobalWcRb.TabStop = true;
            this.GlobalWcRb.Text = "Modifications that SharePoint applies to the web applications";
            this.GlobalWcRb.CheckedChanged += new System.EventHandler(this.webConfigRb_CheckedChanged);
            // manualWcRb
            this.manualWcRb.Dock = DockStyle.Fill;
            this.webConfigMainPanel.SetColumnSpan(this.manualWcRb, 2);
            this.manualWcRb.Name = "manualWcRb";
            this.manualWcRb.Text = "Lines written directly into the web.config files";
            this.manualWcRb.CheckedChanged += new System.EventHandler(this.webConfigRb_CheckedChanged);
            // globalWebConfLayout
            this.globalWebConfLayout.ColumnCount = 4;
            this.globalWebConfLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
            this.globalWebConfLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
            this.globalWebConfLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
            this.globalWebConfLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.globalWebConfLayout.Controls.Add(this.mapilabWebConfLbl, 0, 0);
            this.globalWebConfLayout.Controls.Add(this.webConfigModifications, 0, 1);
            this.globalWebConfLayout.Controls.Add(this.DeployWebConfMods, 0, 2);
            this.globalWebConfLayout.Controls.Add(this.retractWebConfMods, 1, 2);
            this.globalWebConfLayout.Controls.Add(this.retractSelected, 2, 2);
            this.globalWebConfLayout.Dock = DockStyle.Fill;
            this.globalWebConfLayout.Name = "globalWebConfLayout";
            this.globalWebConfLayout.RowCount = 3;
            this.globalWebConfLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            this.globalWebConfLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.globalWebConfLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            // mapilabWebConfLbl
            this.mapilabWebConfLbl.AutoSize = false;
            this.mapilabWebConfLbl.Dock = DockStyle.Fill;
            this.globalWebConfLayout.SetColumnSpan(this.mapilabWebConfLbl, 4);
            this.mapilabWebConfLbl.Name = "mapilabWebConfLbl";
            this.mapilabWebConfLbl.TextAlign = ContentAlignment.MiddleLeft;
            // webConfigModifications
            this.webConfigModifications.AllowUserToAddRows = false;
            this.webConfigModifications.AllowUserToDeleteRows = false;
            this.webConfigModifications.Dock = DockStyle.Fill;
            this.globalWebConfLayout.SetColumnSpan(this.webConfigModifications, 4);
            this.webConfigModifications.Name = "webConfigModifications";
            this.webConfigModifications.ReadOnly = true;
            this.webConfigModifications.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // DeployWebConfMods
            this.DeployWebConfMods.Dock = DockStyle.Fill;
            this.DeployWebConfMods.Name = "DeployWebConfMods";
            this.DeployWebConfMods.Click += new System.EventHandler(this.DeployWebConfMods_Click);
            // retractWebConfMods
            this.retractWebConfMods.Dock = DockStyle.Fill;
            this.retractWebConfMods.Name = "retractWebConfMods";
            this.retractWebConfMods.Click += new System.EventHandler(this.retractWebConfMods_Click);
            // retractSelected
            this.retractSelected.Dock = DockStyle.Fill;
            this.retractSelected.Name = "retractSelected";
            this.retractSelected.Click += new System.EventHandler(this.retractSelected_Click);
            // manualWebConfLayout
            this.manualWebConfLayout.ColumnCount = 4;
            this.manualWebConfLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
            this.manualWebConfLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
            this.manualWebConfLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
            this.manualWebConfLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.manualWebConfLayout.Controls.Add(this.label1, 0, 0);
            this.manualWebConfLayout.Controls.Add(this.manualWebConfigGrid, 0, 1);
            this.manualWebConfLayout.Controls.Add(this.RefreshManualWebConfBtn, 0, 2);
            this.manualWebConfLayout.Controls.Add(this.manualWcApply, 1, 2);
            this.manualWebConfLayout.Controls.Add(this.ManualWcRemove, 2, 2);
            this.manualWebConfLayout.Dock = DockStyle.Fill;
            this.manualWebConfLayout.Enabled = false;
            this.manualWebConfLayout.Name = "manualWebConfLayout";
            this.manualWebConfLayout.RowCount = 3;
            this.manualWebConfLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            this.manualWebConfLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.manualWebConfLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            // label1
            this.label1.AutoSize = false;
            this.label1.Dock = DockStyle.Fill;
            this.manualWebConfLayout.SetColumnSpan(this.label1, 4);
            this.label1.Name = "label1";
            this.label1.Text = "web.config files of the web applications:";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // manualWebConfigGrid
            this.manualWebConfigGrid.AllowUserToAddRows = false;
            this.manualWebConfigGrid.AllowUserToDeleteRows = false;
            this.manualWebConfigGrid.Dock = DockStyle.Fill;
            this.manualWebConfLayout.SetColumnSpan(this.manualWebConfigGrid, 4);
            this.manualWebConfigGrid.Name = "manualWebConfigGrid";
            this.manualWebConfigGrid.ReadOnly = true;
            this.manualWebConfigGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // RefreshManualWebConfBtn
            this.RefreshManualWebConfBtn.Dock = DockStyle.Fill;
            this.RefreshManualWebConfBtn.Name = "RefreshManualWebConfBtn";
            this.RefreshManualWebConfBtn.Click += new System.EventHandler(this.RefreshManualWebConfBtn_Click);
            // manualWcApply
            this.manualWcApply.Dock = DockStyle.Fill;
            this.manualWcApply.Name = "manualWcApply";
            this.manualWcApply.Click += new System.EventHandler(this.manualWcApply_Click);
            // ManualWcRemove
            this.ManualWcRemove.Dock = DockStyle.Fill;
            this.ManualWcRemove.Name = "ManualWcRemove";
            this.ManualWcRemove.Click += new System.EventHandler(this.ManualWcRemove_Click);
            // tableLayoutPanel5
            this.tableLayoutPanel5.ColumnCount = 2;
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel5.Controls.Add(this.missingsLbl, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.tableLayoutPanel6, 0, 1);
            this.tableLayoutPanel5.Controls.Add(this.missingFeaturesLbl, 0, 2);
            this.tableLayoutPanel5.Controls.Add(this.missingWebpartLbl, 1, 2);
            this.tableLayoutPanel5.Controls.Add(this.missingFeauteresChkLstBx, 0, 3);
            this.tableLayoutPanel5.Controls.Add(this.missingWebpartsChkLstBx, 1, 3);
            this.tableLayoutPanel5.Controls.Add(this.removeMissingFeauteres, 0, 4);
            this.tableLayoutPanel5.Controls.Add(this.removeMissingWebparts, 1, 4);
            this.tableLayoutPanel5.Dock = DockStyle.Fill;
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 5;
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Absolute, 38F));
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            // missingsLbl
            this.missingsLbl.AutoSize = false;
            this.missingsLbl.Dock = DockStyle.Fill;
            this.tableLayoutPanel5.SetColumnSpan(this.missingsLbl, 2);
            this.missingsLbl.Name = "missingsLbl";
            this.missingsLbl.TextAlign = ContentAlignment.MiddleLeft;
            // tableLayoutPanel6
            this.tableLayoutPanel6.ColumnCount = 6;
            this.tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110F));
            this.tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 250F));
            this.tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            this.tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220F));
            this.tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220F));
            this.tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel6.Controls.Add(this.databaseLbl, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.databaseCmbBx, 1, 0);
            this.tableLayoutPanel6.Controls.Add(this.analyze, 2, 0);
            this.tableLayoutPanel6.Controls.Add(this.selectAllMissing, 3, 0);
            this.tableLayoutPanel6.Controls.Add(this.unselectAllMissing, 4, 0);
            this.tableLayoutPanel6.Dock = DockStyle.Fill;
            this.tableLayoutPanel5.SetColumnSpan(this.tableLayoutPanel6, 2);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 1;
            this.tableLayoutPanel6.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // databaseLbl
            this.databaseLbl.AutoSize = false;
            this.databaseLbl.Dock = DockStyle.Fill;
            this.databaseLbl.Name = "databaseLbl";
            this.databaseLbl.TextAlign = ContentAlignment.MiddleLeft;
            // databaseCmbBx
            this.databaseCmbBx.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.databaseCmbBx.DropDownStyle = ComboBoxStyle.DropDownList;
            this.databaseCmbBx.Name = "databaseCmbBx";
            // analyze
            this.analyze.Dock = DockStyle.Fill;
            this.analyze.Name = "analyze";
            this.analyze.Click += new System.EventHandler(this.analyze_Click);
            // selectAllMissing
            this.selectAllMissing.Dock = DockStyle.Fill;
            this.selectAllMissing.Name = "selectAllMissing";
            this.selectAllMissing.Click += new System.EventHandler(this.selectAllMissing_Click);
            // unselectAllMissing
            this.unselectAllMissing.Dock = DockStyle.Fill;
            this.unselectAllMissing.Name = "unselectAllMissing";
            this.unselectAllMissing.Click += new System.EventHandler(this.unselectAllMissing_Click);
            // missingFeaturesLbl
            this.missingFeaturesLbl.AutoSize = false;
            this.missingFeaturesLbl.Dock = DockStyle.Fill;
            this.missingFeaturesLbl.Name = "missingFeaturesLbl";
            this.missingFeaturesLbl.TextAlign = ContentAlignment.MiddleLeft;
            // missingWebpartLbl
            this.missingWebpartLbl.AutoSize = false;
            this.missingWebpartLbl.Dock = DockStyle.Fill;
            this.missingWebpartLbl.Name = "missingWebpartLbl";
            this.missingWebpartLbl.TextAlign = ContentAlignment.MiddleLeft;
            // missingFeauteresChkLstBx
            this.missingFeauteresChkLstBx.CheckOnClick = true;
            this.missingFeauteresChkLstBx.Dock = DockStyle.Fill;
            this.missingFeauteresChkLstBx.IntegralHeight = false;
            this.missingFeauteresChkLstBx.Name = "missingFeauteresChkLstBx";
            // missingWebpartsChkLstBx
            this.missingWebpartsChkLstBx.CheckOnClick = true;
            this.missingWebpartsChkLstBx.Dock = DockStyle.Fill;
            this.missingWebpartsChkLstBx.IntegralHeight = false;
            this.missingWebpartsChkLstBx.Name = "missingWebpartsChkLstBx";
            // removeMissingFeauteres
            this.removeMissingFeauteres.Anchor = AnchorStyles.Left;
            this.removeMissingFeauteres.Name = "removeMissingFeauteres";
            this.removeMissingFeauteres.Size = new Size(220, 30);
            this.removeMissingFeauteres.Click += new System.EventHandler(this.removeMissingFeauteres_Click);
            // removeMissingWebparts
            this.removeMissingWebparts.Anchor = AnchorStyles.Left;
            this.removeMissingWebparts.Name = "removeMissingWebparts";
            this.removeMissingWebparts.Size = new Size(220, 30);
            this.removeMissingWebparts.Click += new System.EventHandler(this.removeMissingWebparts_Click);
            // tableLayoutPanel7
            this.tableLayoutPanel7.ColumnCount = 5;
            this.tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.tableLayoutPanel7.Controls.Add(this.deploymentLbl, 0, 0);
            this.tableLayoutPanel7.Controls.Add(this.siteCollectionsLbl, 0, 1);
            this.tableLayoutPanel7.Controls.Add(this.sitesAndFeatureChkBxLst, 0, 2);
            this.tableLayoutPanel7.Controls.Add(this.refreshSites, 0, 3);
            this.tableLayoutPanel7.Controls.Add(this.selectAllSites, 1, 3);
            this.tableLayoutPanel7.Controls.Add(this.unselectAllSites, 2, 3);
            this.tableLayoutPanel7.Controls.Add(this.filterSitesBtn, 3, 3);
            this.tableLayoutPanel7.Controls.Add(this.applyFeatures, 4, 3);
            this.tableLayoutPanel7.Dock = DockStyle.Fill;
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            this.tableLayoutPanel7.RowCount = 4;
            this.tableLayoutPanel7.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel7.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            this.tableLayoutPanel7.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel7.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            // deploymentLbl
            this.deploymentLbl.AutoSize = false;
            this.deploymentLbl.Dock = DockStyle.Fill;
            this.tableLayoutPanel7.SetColumnSpan(this.deploymentLbl, 5);
            this.deploymentLbl.Name = "deploymentLbl";
            this.deploymentLbl.TextAlign = ContentAlignment.MiddleLeft;
            // siteCollectionsLbl
            this.siteCollectionsLbl.AutoSize = false;
            this.siteCollectionsLbl.Dock = DockStyle.Fill;
            this.tableLayoutPanel7.SetColumnSpan(this.siteCollectionsLbl, 5);
            this.siteCollectionsLbl.Name = "siteCollectionsLbl";
            this.siteCollectionsLbl.TextAlign = ContentAlignment.MiddleLeft;
            // sitesAndFeatureChkBxLst
            this.sitesAndFeatureChkBxLst.CheckOnClick = true;
            this.sitesAndFeatureChkBxLst.Dock = DockStyle.Fill;
            this.sitesAndFeatureChkBxLst.IntegralHeight = false;
            this.tableLayoutPanel7.SetColumnSpan(this.sitesAndFeatureChkBxLst, 5);
            this.sitesAndFeatureChkBxLst.Name = "sitesAndFeatureChkBxLst";
            // refreshSites
            this.refreshSites.Dock = DockStyle.Fill;
            this.refreshSites.Name = "refreshSites";
            this.refreshSites.Click += new System.EventHandler(this.refreshSites_Click);
            // selectAllSites
            this.selectAllSites.Dock = DockStyle.Fill;
            this.selectAllSites.Name = "selectAllSites";
            this.selectAllSites.Click += new System.EventHandler(this.selectAllSites_Click);
            // unselectAllSites
            this.unselectAllSites.Dock = DockStyle.Fill;
            this.unselectAllSites.Name = "unselectAllSites";
            this.unselectAllSites.Click += new System.EventHandler(this.unselectAllSites_Click);
            // filterSitesBtn
            this.filterSitesBtn.Dock = DockStyle.Fill;
            this.filterSitesBtn.Name = "filterSitesBtn";
            this.filterSitesBtn.Text = "Filter...";
            this.filterSitesBtn.Click += new System.EventHandler(this.filterSitesBtn_Click);
            // applyFeatures
            this.applyFeatures.Dock = DockStyle.Fill;
            this.applyFeatures.Name = "applyFeatures";
            this.applyFeatures.Click += new System.EventHandler(this.applyFeatures_Click);
            // tableLayoutPanel10
            this.tableLayoutPanel10.ColumnCount = 1;
            this.tableLayoutPanel10.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel10.Controls.Add(this.installationInfo, 0, 0);
            this.tableLayoutPanel10.Controls.Add(this.installationGrid, 0, 1);
            this.tableLayoutPanel10.Controls.Add(this.installationCheck, 0, 2);
            this.tableLayoutPanel10.Dock = DockStyle.Fill;
            this.tableLayoutPanel10.Name = "tableLayoutPanel10";
            this.tableLayoutPanel10.RowCount = 3;
            this.tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            // installationInfo
            this.installationInfo.AutoSize = false;
            this.installationInfo.Dock = DockStyle.Fill;
            this.installationInfo.Name = "installationInfo";
            this.installationInfo.TextAlign = ContentAlignment.MiddleLeft;
            // installationGrid
            this.installationGrid.AllowUserToAddRows = false;
            this.installationGrid.AllowUserToDeleteRows = false;
            this.installationGrid.Dock = DockStyle.Fill;
            this.installationGrid.Name = "installationGrid";
            this.installationGrid.ReadOnly = true;
            this.installationGrid.CellFormatting += new DataGridViewCellFormattingEventHandler(this.installationGrid_CellFormatting);
            // installationCheck
            this.installationCheck.Anchor = AnchorStyles.Left;
            this.installationCheck.Name = "installationCheck";
            this.installationCheck.Size = new Size(220, 30);
            this.installationCheck.Click += new System.EventHandler(this.installationCheck_Click);
            // tableLayoutPanel9
            this.tableLayoutPanel9.ColumnCount = 4;
            this.tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            this.tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220F));
            this.tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel9.Controls.Add(this.reportLbl, 0, 0);
            this.tableLayoutPanel9.Controls.Add(this.reportIncludeLbl, 0, 1);
            this.tableLayoutPanel9.Controls.Add(this.generalInfoChkBx, 0, 2);
            this.tableLayoutPanel9.Controls.Add(this.timerJobsChkBx, 0, 3);
            this.tableLayoutPanel9.Controls.Add(this.policiesChkBx, 0, 4);
            this.tableLayoutPanel9.Controls.Add(this.webConfModsChkBx, 0, 5);
            this.tableLayoutPanel9.Controls.Add(this.missingChkBx, 0, 6);
            this.tableLayoutPanel9.Controls.Add(this.sitesChkBx, 0, 7);
            this.tableLayoutPanel9.Controls.Add(this.installationReportChkBx, 0, 8);
            this.tableLayoutPanel9.Controls.Add(this.ulsLogsChkBx, 0, 9);
            this.tableLayoutPanel9.Controls.Add(this.label19, 1, 10);
            this.tableLayoutPanel9.Controls.Add(this.reportFrom, 2, 10);
            this.tableLayoutPanel9.Controls.Add(this.label20, 1, 11);
            this.tableLayoutPanel9.Controls.Add(this.reportTo, 2, 11);
            this.tableLayoutPanel9.Controls.Add(this.generateReport, 0, 12);
            this.tableLayoutPanel9.Dock = DockStyle.Fill;
            this.tableLayoutPanel9.Name = "tableLayoutPanel9";
            this.tableLayoutPanel9.RowCount = 14;
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 44F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // reportLbl
            this.reportLbl.AutoSize = false;
            this.reportLbl.Dock = DockStyle.Fill;
            this.tableLayoutPanel9.SetColumnSpan(this.reportLbl, 4);
            this.reportLbl.Name = "reportLbl";
            this.reportLbl.TextAlign = ContentAlignment.MiddleLeft;
            // reportIncludeLbl
            this.reportIncludeLbl.AutoSize = false;
            this.reportIncludeLbl.Dock = DockStyle.Fill;
            this.tableLayoutPanel9.SetColumnSpan(this.reportIncludeLbl, 4);
            this.reportIncludeLbl.Name = "reportIncludeLbl";
            this.reportIncludeLbl.TextAlign = ContentAlignment.MiddleLeft;
            // generalInfoChkBx
            this.generalInfoChkBx.CheckState = CheckState.Checked;
            this.generalInfoChkBx.Checked = true;
            this.generalInfoChkBx.Dock = DockStyle.Fill;
            this.tableLayoutPanel9.SetColumnSpan(this.generalInfoChkBx, 4);
            this.generalInfoChkBx.Name = "generalInfoChkBx";
            // timerJobsChkBx
            this.timerJobsChkBx.CheckState = CheckState.Checked;
            this.timerJobsChkBx.Checked = true;
            this.timerJobsChkBx.Dock = DockStyle.Fill;
            this.tableLayoutPanel9.SetColumnSpan(this.timerJobsChkBx, 4);
            this.timerJobsChkBx.Name = "timerJobsChkBx";
            // policiesChkBx
            this.policiesChkBx.CheckState = CheckState.Checked;
            this.policiesChkBx.Checked = true;
            this.policiesChkBx.Dock = DockStyle.Fill;
            this.tableLayoutPanel9.SetColumnSpan(this.policiesChkBx, 4);
            this.policiesChkBx.Name = "policiesChkBx";
            // webConfModsChkBx
            this.webConfModsChkBx.CheckState = CheckState.Checked;
            this.webConfModsChkBx.Checked = true;
            this.webConfModsChkBx.Dock = DockStyle.Fill;
            this.tableLayoutPanel9.SetColumnSpan(this.webConfModsChkBx, 4);
            this.webConfModsChkBx.Name = "webConfModsChkBx";
            // missingChkBx
            this.missingChkBx.CheckState = CheckState.Checked;
            this.missingChkBx.Checked = true;
            this.missingChkBx.Dock = DockStyle.Fill;
            this.tableLayoutPanel9.SetColumnSpan(this.missingChkBx, 4);
            this.missingChkBx.Name = "missingChkBx";
            // sitesChkBx
            this.sitesChkBx.CheckState = CheckState.Checked;
            this.sitesChkBx.Checked = true;
            this.sitesChkBx.Dock = DockStyle.Fill;
            this.tableLayoutPanel9.SetColumnSpan(this.sitesChkBx, 4);
            this.sitesChkBx.Name = "sitesChkBx";
            // installationReportChkBx
            this.installationReportChkBx.CheckState = CheckState.Checked;
            this.installationReportChkBx.Checked = true;
            this.installationReportChkBx.Dock = DockStyle.Fill;
            this.tableLayoutPanel9.SetColumnSpan(this.installationReportChkBx, 4);
            this.installationReportChkBx.Name = "installationReportChkBx";
            // ulsLogsChkBx
            this.ulsLogsChkBx.Dock = DockStyle.Fill;
            this.tableLayoutPanel9.SetColumnSpan(this.ulsLogsChkBx, 4);
            this.ulsLogsChkBx.Name = "ulsLogsChkBx";
            this.ulsLogsChkBx.CheckedChanged += new System.EventHandler(this.ulsLogsChkBx_CheckedChanged);
            // label19
            this.label19.AutoSize = false;
            this.label19.Dock = DockStyle.Fill;
            this.label19.Name = "label19";
            this.label19.Text = "From:";
            this.label19.TextAlign = ContentAlignment.MiddleLeft;
            // reportFrom
            this.reportFrom.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.reportFrom.Enabled = false;
            this.reportFrom.Name = "reportFrom";
            // label20
            this.label20.AutoSize = false;
            this.label20.Dock = DockStyle.Fill;
            this.label20.Name = "label20";
            this.label20.Text = "To:";
            this.label20.TextAlign = ContentAlignment.MiddleLeft;
            // reportTo
            this.reportTo.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.reportTo.Enabled = false;
            this.reportTo.Name = "reportTo";
            // generateReport
            this.generateReport.Anchor = AnchorStyles.Left;
            this.tableLayoutPanel9.SetColumnSpan(this.generateReport, 3);
            this.generateReport.Name = "generateReport";
            this.generateReport.Size = new Size(220, 30);
            this.generateReport.Click += new System.EventHandler(this.generateReport_Click);
            // tableLayoutPanel11
            this.tableLayoutPanel11.ColumnCount = 7;
            this.tableLayoutPanel11.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.2857F));
            this.tableLayoutPanel11.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.2857F));
            this.tableLayoutPanel11.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.2857F));
            this.tableLayoutPanel11.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.2857F));
            this.tableLayoutPanel11.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.2857F));
            this.tableLayoutPanel11.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.2857F));
            this.tableLayoutPanel11.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.2857F));
            this.tableLayoutPanel11.Controls.Add(this.customReportsGrid, 0, 0);
            this.tableLayoutPanel11.Controls.Add(this.NewCustomReportBtn, 0, 1);
            this.tableLayoutPanel11.Controls.Add(this.EditCustomReportBtn, 1, 1);
            this.tableLayoutPanel11.Controls.Add(this.button2, 2, 1);
            this.tableLayoutPanel11.Controls.Add(this.RemoveCustomReportBtn, 3, 1);
            this.tableLayoutPanel11.Controls.Add(this.ExportCustomReportsBtn, 4, 1);
            this.tableLayoutPanel11.Controls.Add(this.ImportCustomReportsBtn, 5, 1);
            this.tableLayoutPanel11.Controls.Add(this.CustomReportsRefreshBtn, 6, 1);
            this.tableLayoutPanel11.Dock = DockStyle.Fill;
            this.tableLayoutPanel11.Name = "tableLayoutPanel11";
            this.tableLayoutPanel11.RowCount = 2;
            this.tableLayoutPanel11.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel11.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            // customReportsGrid
            this.customReportsGrid.AllowUserToAddRows = false;
            this.customReportsGrid.AllowUserToDeleteRows = false;
            this.customReportsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.customReportsGrid.Dock = DockStyle.Fill;
            this.customReportsGrid.MultiSelect = false;
            this.tableLayoutPanel11.SetColumnSpan(this.customReportsGrid, 7);
            this.customReportsGrid.Name = "customReportsGrid";
            this.customReportsGrid.ReadOnly = true;
            this.customReportsGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // NewCustomReportBtn
            this.NewCustomReportBtn.Dock = DockStyle.Fill;
            this.NewCustomReportBtn.Name = "NewCustomReportBtn";
            this.NewCustomReportBtn.Text = "New...";
            this.NewCustomReportBtn.Click += new System.EventHandler(this.NewCustomReportBtn_Click);
            // EditCustomReportBtn
            this.EditCustomReportBtn.Dock = DockStyle.Fill;
            this.EditCustomReportBtn.Name = "EditCustomReportBtn";
            this.EditCustomReportBtn.Text = "Edit...";
            this.EditCustomReportBtn.Click += new System.EventHandler(this.EditCustomReportBtn_Click);
            // button2
            this.button2.Dock = DockStyle.Fill;
            this.button2.Name = "button2";
            this.button2.Text = "Edit XML...";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // RemoveCustomReportBtn
            this.RemoveCustomReportBtn.Dock = DockStyle.Fill;
            this.RemoveCustomReportBtn.Name = "RemoveCustomReportBtn";
            this.RemoveCustomReportBtn.Text = "Remove";
            this.RemoveCustomReportBtn.Click += new System.EventHandler(this.RemoveCustomReportBtn_Click);
            // ExportCustomReportsBtn
            this.ExportCustomReportsBtn.Dock = DockStyle.Fill;
            this.ExportCustomReportsBtn.Name = "ExportCustomReportsBtn";
            this.ExportCustomReportsBtn.Text = "Export...";
            this.ExportCustomReportsBtn.Click += new System.EventHandler(this.ExportCustomReportsBtn_Click);
            // ImportCustomReportsBtn
            this.ImportCustomReportsBtn.Dock = DockStyle.Fill;
            this.ImportCustomReportsBtn.Name = "ImportCustomReportsBtn";
            this.ImportCustomReportsBtn.Text = "Import...";
            this.ImportCustomReportsBtn.Click += new System.EventHandler(this.ImportCustomReportsBtn_Click);
            // CustomReportsRefreshBtn
            this.CustomReportsRefreshBtn.Dock = DockStyle.Fill;
            this.CustomReportsRefreshBtn.Name = "CustomReportsRefreshBtn";
            this.CustomReportsRefreshBtn.Text = "Refresh";
            this.CustomReportsRefreshBtn.Click += new System.EventHandler(this.CustomReportsRefreshBtn_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1000, 700);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MinimumSize = new Size(800, 500);
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "MainForm";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Move += new System.EventHandler(this.MainForm_Move);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.overallGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.jobsDtGrdVw)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.othersPermissionsDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.globalFiltersGrd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ulsLogDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.webConfigModifications)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.manualWebConfigGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.installationGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.customReportsGrid)).EndInit();
            this.tableLayoutPanel11.ResumeLayout(false);
            this.tableLayoutPanel9.ResumeLayout(false);
            this.tableLayoutPanel10.ResumeLayout(false);
            this.tableLayoutPanel7.ResumeLayout(false);
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.manualWebConfLayout.ResumeLayout(false);
            this.globalWebConfLayout.ResumeLayout(false);
            this.webConfigMainPanel.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel8.ResumeLayout(false);
            this.CustomReportsTab.ResumeLayout(false);
            this.ReportTab.ResumeLayout(false);
            this.InstallCheckerTab.ResumeLayout(false);
            this.DeploymentTab.ResumeLayout(false);
            this.MissingsTab.ResumeLayout(false);
            this.WebConfigTab.ResumeLayout(false);
            this.UlsLogTab.ResumeLayout(false);
            this.PoliciesTab.ResumeLayout(false);
            this.TimerJobsTab.ResumeLayout(false);
            this.GeneralInfoTab.ResumeLayout(false);
            this.mainTab.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
