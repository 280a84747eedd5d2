/*
 * Lets a user create, connect or detach either the statistics or the queue database of the
 * SharePoint farm configuration, using Windows or SQL authentication. Each button click builds an
 * MLDatabaseConnectionOptions on the UI thread from the checked radio buttons and text boxes, then
 * hands it to one of three BackgroundWorkers. Their DoWork methods call static helpers that create
 * a farm database object, delete a differently identified previous object and store the new id in
 * MLConfig.Local. All three workers share one progress handler, which writes step text to the
 * status label, and one completion handler, which shows errors, re-enables the buttons and stops
 * the bouncing progress bar. Connecting a statistics database adds site matching, a user-driven
 * site mapping dialog and a generated migration script.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MAPILab.SharePoint.Statistics.Administration;
using MAPILab.SharePoint.Statistics.Common;
using System.Reflection;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using System.Data.SqlClient;
using MAPILab.SharePoint;

namespace DradeNo.Forms
{
    public partial class StatQueueDatabases : Form
    {
        /// <summary>
        /// Drives the bouncing progress bar while a worker runs; each button click starts it and
        /// DbWorker_RunWorkerCompleted stops it.
        /// </summary>
        private System.Windows.Forms.Timer progressTimer;
        /// <summary>
        /// One worker per action, each created once in the constructor; all three share the same
        /// progress and completion handlers, so the status label and buttons behave the same for
        /// create, connect and detach.
        /// </summary>
        private BackgroundWorker createDbWorker;
        private BackgroundWorker connectDbWorker;
        private BackgroundWorker detachDbWorker;
        /// <summary>
        /// Owner form passed to the constructor; it is only used after a worker finishes, to
        /// refresh its grid when it is a MainForm.
        /// </summary>
        private Form parent;

        public StatQueueDatabases(Form mainForm)
        {
            this.InitializeComponent();

            // BackgroundWorker runs DoWork on a pool thread and raises ProgressChanged and
            // RunWorkerCompleted on the thread that called RunWorkerAsync, here the UI thread, so
            // those handlers may touch controls. WorkerReportsProgress must be true, or
            // ReportProgress throws.
            this.createDbWorker = new BackgroundWorker();
            this.createDbWorker.DoWork += new DoWorkEventHandler(this.CreateDbWorker_DoWork);
            this.createDbWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.DbWorker_RunWorkerCompleted);
            this.createDbWorker.ProgressChanged += new ProgressChangedEventHandler(this.DbWorker_ProgressChanged);
            this.createDbWorker.WorkerReportsProgress = true;
            this.createDbWorker.WorkerSupportsCancellation = true;

            this.connectDbWorker = new BackgroundWorker();
            this.connectDbWorker.DoWork += new DoWorkEventHandler(this.ConnectDbWorker_DoWork);
            this.connectDbWorker.ProgressChanged += new ProgressChangedEventHandler(this.DbWorker_ProgressChanged);
            this.connectDbWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.DbWorker_RunWorkerCompleted);
            this.connectDbWorker.WorkerReportsProgress = true;
            this.connectDbWorker.WorkerSupportsCancellation = true;

            this.detachDbWorker = new BackgroundWorker();
            this.detachDbWorker.DoWork += new DoWorkEventHandler(this.DetachDbWorker_DoWork);
            this.detachDbWorker.ProgressChanged += new ProgressChangedEventHandler(this.DbWorker_ProgressChanged);
            this.detachDbWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.DbWorker_RunWorkerCompleted);
            this.detachDbWorker.WorkerReportsProgress = true;
            this.detachDbWorker.WorkerSupportsCancellation = true;

            this.progressTimer = new System.Windows.Forms.Timer();
            this.progressTimer.Tick += new EventHandler(this.ProgressTimer_Tick);
            // 100 ms ticks with a step of 20 take the bar from 0 to 100 in five ticks, about half
            // a second per sweep.
            this.progressTimer.Interval = 100;

            this.parent = mainForm;
        }

        /// <summary>
        /// Checks the statistics (true) or the queue (false) database radio button.
        /// </summary>
        public bool IsStatisticsDb
        {
            // Both radio buttons sit in tableLayoutPanel1, so checking one unchecks the other, and
            // the resulting CheckedChanged event enables that database's text boxes; setting false
            // therefore selects the queue database.
            set { (value ? this.statDBRadioBtn : this.queueDBRadioBtn).Checked = true; }
        }

        /// <summary>
        /// Direction of the sweep; it flips at each end, so the bar moves back and forth rather
        /// than showing real progress.
        /// </summary>
        private bool isUpStatusAnimation = true;
        private void ProgressTimer_Tick(object sender, EventArgs e)
        {
            // With the default range 0 to 100 and a start at 0, the values run 20, 40, 60, 80,
            // 100, where the direction turns down, then 80 down to 0, where it turns back up.
            int currentProgress = this.toolStripProgressBar1.Value;
            if (this.isUpStatusAnimation)
            {
                currentProgress += 20;
            }
            else
            {
                currentProgress -= 20;
            }

            // Clamping keeps Value inside Minimum..Maximum, which ToolStripProgressBar requires
            // (it throws ArgumentOutOfRangeException otherwise); for example 90 plus 20 is cut to
            // 100.
            if (currentProgress >= this.toolStripProgressBar1.Maximum)
            {
                currentProgress = this.toolStripProgressBar1.Maximum;
                this.isUpStatusAnimation = false;
            }
            if (currentProgress <= this.toolStripProgressBar1.Minimum)
            {
                currentProgress = this.toolStripProgressBar1.Minimum;
                this.isUpStatusAnimation = true;
            }

            this.toolStripProgressBar1.Value = currentProgress;
        }

        private void StatQueueDatabases_Load(object sender, EventArgs e)
        {
            // Filling the names first means both sections show the configured databases even while
            // one of them is disabled.
            this.SetDBNames();
            // The checked database (Statistics DB unless IsStatisticsDb chose the queue) is enabled;
            // Windows authentication is selected, so the login fields start disabled.
            this.SetChosenDatabase(this.statDBRadioBtn.Checked, this.queueDBRadioBtn.Checked);
            this.SetAuthenticationEnable(false);
        }

        #region UI methods

        private void SetDBNames()
        {
            // A section is filled only when its configured id is non-empty; otherwise its text
            // boxes keep the empty text they were created with.
            MLConfig config = MLConfig.Local;
            if (config.StatDatabaseId != Guid.Empty)
            {
                this.serverNameStatDB.Text = MLConfig.Local.StatDatabase.Server.Name;
                this.dbNameStatDB.Text = MLConfig.Local.StatDatabase.Name;
            }
            if (config.QueueDatabaseId != Guid.Empty)
            {
                this.serverNameQueueDB.Text = MLConfig.Local.QueueDatabase.Server.Name;
                this.dbNameQueueDB.Text = MLConfig.Local.QueueDatabase.Name;
            }
        }

        private void statDBRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires for the button being checked and for the one being unchecked;
            // only the newly checked button acts, enabling its own section and focusing its server
            // box.
            if ((sender as RadioButton).Checked)
            {
                this.SetChosenDatabase(true, false);
                this.serverNameStatDB.Focus();
            }
        }

        private void queueDBRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            // Same pattern as the statistics button: only the newly checked button switches the
            // enabled section.
            if ((sender as RadioButton).Checked)
            {
                this.SetChosenDatabase(false, true);
                this.serverNameQueueDB.Focus();
            }
        }

        private void windAuthRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            // Windows authentication needs no login, so the login and password boxes are disabled;
            // their text is kept, and GetConnectionOptions ignores it while this button is
            // checked.
            if ((sender as RadioButton).Checked)
            {
                this.SetAuthenticationEnable(false);
            }
        }

        private void sqlAuthRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as RadioButton).Checked)
            {
                // Enables the credential boxes and moves focus to the login box, the first field
                // the user must fill.
                this.SetAuthenticationEnable(true);
                this.loginTxt.Focus();
            }
        }

        private void SetChosenDatabase(bool isStatDB, bool isQueueDB)
        {
            this.serverNameStatDB.Enabled = isStatDB;
            this.dbNameStatDB.Enabled = isStatDB;
            this.serverNameQueueDB.Enabled = isQueueDB;
            this.dbNameQueueDB.Enabled = isQueueDB;
        }

        private void SetAuthenticationEnable(bool isEnable)
        {
            this.loginTxt.Enabled = isEnable;
            this.passwordTxt.Enabled = isEnable;
        }

        #endregion

        #region Btns clicks
        private void cancelBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void createBtn_Click(object sender, EventArgs e)
        {
            // The options are read here on the UI thread and passed as the worker argument. Create
            // and Connect stay disabled until DbWorker_RunWorkerCompleted re-enables them; Detach
            // stays enabled.
            this.progressTimer.Start();
            this.createDbWorker.RunWorkerAsync(this.GetConnectionOptions());
            this.createBtn.Enabled = false;
            this.connectBtn.Enabled = false;
        }

        private void CreateDbWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument carries only server, database and credentials, so the database kind is
            // chosen by checking the radio button again.
            MLDatabaseConnectionOptions connectOptions = (MLDatabaseConnectionOptions)e.Argument;

            if (this.statDBRadioBtn.Checked)
            {
                (sender as BackgroundWorker).ReportProgress(0, "Creating statistics database");
                StatQueueDatabases.CreateDatabase(connectOptions, true);
            }
            else
            {
                (sender as BackgroundWorker).ReportProgress(0, "Creating queue database");
                StatQueueDatabases.CreateDatabase(connectOptions, false);
            }
        }

        private void DbWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState is the step text given to ReportProgress; every call here passes 0 as the
            // percentage, which is ignored, because progressTimer drives the bar.
            this.toolStripStatusLabel1.Text = e.UserState as string;
        }

        private void DbWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in any DoWork, including the rejection checks in ConnectStatDb
            // and ConnectQueueDb, arrives here as e.Error. The rest of the handler runs either
            // way, so the label reads Completed after an error too.
            if (e.Error != null)
            { 
                MessageBox.Show(string.Format("Error. {0}", e.Error.ToString()));
            }
            this.toolStripStatusLabel1.Text = "Completed";
            // All three buttons are re-enabled whichever worker finished, and the bar is reset to
            // 0 so the next run starts its sweep from the bottom.
            this.connectBtn.Enabled = true;
            this.createBtn.Enabled = true;
            this.detachBtn.Enabled = true;
            this.progressTimer.Stop();
            this.toolStripProgressBar1.Value = 0;

            // The grid refresh only happens when the owner is a MainForm; the UI thread then
            // pauses 100 ms before bringing this form to the front and focusing it.
            if (this.parent is MainForm)
            {
                (this.parent as MainForm).UpdateOverallGrid();
                System.Threading.Thread.Sleep(100);
                this.BringToFront();
                this.Focus();
            }
        }

        /// <summary>
        /// Creates the farm object for the chosen database, deletes the previously configured
        /// object when its id differs, then stores the new id. DeleteOldDBObject must run before
        /// the id is overwritten, because it reads the old id from the same config. For the
        /// statistics database, the non-public UpdateTables method is invoked on
        /// MLAdditionalFieldsService.Service, and config.Update persists the change.
        /// </summary>
        private static void CreateDatabase(MLDatabaseConnectionOptions connectOptions, bool isStatDatabase)
        {
            Guid databaseObjectID = CreateDbObjectID(connectOptions, isStatDatabase);
            MLConfig config = MLConfig.Local;
            DeleteOldDBObject(config, connectOptions, databaseObjectID, isStatDatabase);
            if (isStatDatabase)
            {
                config.StatDatabaseId = databaseObjectID;
                MethodInfo method = typeof(MLAdditionalFieldsService).GetMethod("UpdateTables", BindingFlags.Instance | BindingFlags.NonPublic);
                // Invoke with null arguments matches a parameterless method; an exception inside
                // it comes back wrapped in a TargetInvocationException and reaches the completion
                // handler.
                method.Invoke(MLAdditionalFieldsService.Service, null);
            }
            else
            {
                config.QueueDatabaseId = databaseObjectID;
            }
            config.Update();
        }

        /// <summary>
        /// Reads the server and database boxes of the checked section, trimmed, so " SQL01 "
        /// becomes "SQL01". With Windows authentication UserName and Password are not assigned;
        /// with SQL authentication both come from the login boxes, also trimmed.
        /// </summary>
        private MLDatabaseConnectionOptions GetConnectionOptions()
        {
            string server = "";
            string dbName = "";
            if (this.statDBRadioBtn.Checked)
            {
                server = this.serverNameStatDB.Text.Trim();
                dbName = this.dbNameStatDB.Text.Trim();
            }
            else
            {
                server = this.serverNameQueueDB.Text.Trim();
                dbName = this.dbNameQueueDB.Text.Trim();
            }

            MLDatabaseConnectionOptions result = new MLDatabaseConnectionOptions();
            result.ServerName = server;
            result.DatabaseName = dbName;
            if (this.windAuthRadioBtn.Checked)
            {
                result.IsWindowsAuthentication = true;
            }
            else
            {
                result.IsWindowsAuthentication = false;
                result.UserName = this.loginTxt.Text.Trim();
                result.Password = this.passwordTxt.Text.Trim();
            }

            return result;
        }

        private void connectBtn_Click(object sender, EventArgs e)
        {
            // Same sequence as createBtn_Click, but it runs the connect worker.
            this.progressTimer.Start();
            this.connectDbWorker.RunWorkerAsync(this.GetConnectionOptions());
            this.createBtn.Enabled = false;
            this.connectBtn.Enabled = false;
        }

        private void ConnectDbWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Chooses the branch by the checked database kind; both branches reject an unsuitable
            // database by throwing, which ends the work and surfaces in
            // DbWorker_RunWorkerCompleted.
            if (this.statDBRadioBtn.Checked)
                this.ConnectStatDb(sender, e);
            else
                this.ConnectQueueDb(sender, e);
        }

        /// <summary>
        /// Runs the statistics connection as ordered steps, each announced through ReportProgress:
        /// two queue checks, site matching, the connection itself, then migration, role upgrade and
        /// additional-field update. RunMigrationScript opens MLConfig.Local.StatDatabase, and
        /// ConnectStatisticsDatabase runs before it to store the new statistics database id.
        /// </summary>
        private void ConnectStatDb(object sender, DoWorkEventArgs e)
        { 
            MLDatabaseConnectionOptions connectOptions = e.Argument as MLDatabaseConnectionOptions;
            BackgroundWorker worker = sender as BackgroundWorker;

            worker.ReportProgress(0, "Check if selected database is not queue database");
            // The first check only compares names with the configured queue database. The second
            // queries the selected database through MLQueueDatabase.IsQueueDb, whose last argument
            // is true for SQL authentication, hence the negated IsWindowsAuthentication.
            if (!StatQueueDatabases.IsStatDbNotQueue(connectOptions.ServerName, connectOptions.DatabaseName))
            {
                throw new Exception("Selected database is current queue database. Input other database name and continue.");
            }

            worker.ReportProgress(0, "Check if selected database is statistic database");
            if (MLQueueDatabase.IsQueueDb(connectOptions.ServerName, connectOptions.DatabaseName, connectOptions.UserName, connectOptions.Password, !connectOptions.IsWindowsAuthentication))
            {
                throw new Exception("Selected database is queue database. Input other database name and continue.");
            }

            worker.ReportProgress(0, "Get unknown sites list");
            List<MLSiteDescription> unusedSiteCollections;
            // oldSites holds the site rows stored in the database that have no matching site
            // collection in the farm; unusedSiteCollections receives the farm site collections
            // that no row matched, offered to the user as targets.
            List<MLSiteDescription> oldSites = GetUnknownSites(connectOptions, out unusedSiteCollections);

            worker.ReportProgress(0, "Connect unknown sites");
            List<MLSiteAssociationResult> siteAssociations = null;
            // The dialog opens only when there are unmatched rows. If the user closes it without
            // OK, siteAssociations stays null and the migration step is skipped, but the database
            // is still connected.
            if (oldSites.Count > 0)
            {
                UnknownSitesForm siteAssociationsDialog = new UnknownSitesForm(oldSites, unusedSiteCollections);
                if (siteAssociationsDialog.ShowDialog() == DialogResult.OK)
                {
                    siteAssociations = siteAssociationsDialog.Result;
                }
            }

            worker.ReportProgress(0, "Connecting database");
            ConnectStatisticsDatabase(connectOptions);

            worker.ReportProgress(0, "Performing migration script");
            if (siteAssociations != null && siteAssociations.Count > 0)
            {
                StatQueueDatabases.RunMigrationScript(siteAssociations);
            }

            worker.ReportProgress(0, "Performing roles upgrade");
            // The role upgrade type is loaded by reflection from the assembly named in
            // Configuration; its public Execute overload that takes one string is selected
            // explicitly and receives the connection string of the options entered on the form.
            var upgradeRolesAssembly = System.Reflection.Assembly.Load(Configuration.MapilabStatisticsAssemblyName);
            var upgradeRolesType = upgradeRolesAssembly.GetType("MAPILab.SharePoint.Statistics.Administration.Upgrade.MLUpgradeRoles");
            var upgradeRolesInstance = System.Activator.CreateInstance(upgradeRolesType);
            upgradeRolesType.GetMethod("Execute", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new[] { typeof(string) }, null) 
                .Invoke(upgradeRolesInstance, new object[] { connectOptions.ConnectionString });

            worker.ReportProgress(0, "Performing additional fields update");
            // Same additional-fields refresh as in CreateDatabase, run after the new statistics
            // database id has been stored.
            MethodInfo method = typeof(MLAdditionalFieldsService).GetMethod("UpdateTables", BindingFlags.Instance | BindingFlags.NonPublic);
            method.Invoke(MLAdditionalFieldsService.Service, null);
        }

        /// <summary>
        /// Rejects the configured statistics database by name and any database that IsStatDb
        /// recognises, then creates the queue farm object, deletes a differently identified
        /// previous queue object and saves the new id.
        /// </summary>
        private void ConnectQueueDb(object sender, DoWorkEventArgs e)
        {
            MLDatabaseConnectionOptions connectOptions = e.Argument as MLDatabaseConnectionOptions;
            BackgroundWorker worker = sender as BackgroundWorker;
            MLConfig config = MLConfig.Local;

            worker.ReportProgress(0, "Check if selected database is not statistic database");
            // The name comparison against the configured statistics database runs only when a
            // statistics database is stored.
            if (config.StatDatabase != null)
            {
                // Names are compared upper-cased, so "Stats" on "sql01" matches "STATS" on
                // "SQL01"; both server and database must match for the rejection.
                if (config.StatDatabase.Name.ToUpper().Equals(connectOptions.DatabaseName.ToUpper()) && config.StatDatabase.Server.Name.ToUpper().Equals(connectOptions.ServerName.ToUpper()))
                {
                    throw new Exception("Selected database is current statistic database. Input other database name and continue.");
                }
            }

            if (MLStatDatabase.IsStatDb(connectOptions.ServerName, connectOptions.DatabaseName, connectOptions.UserName, connectOptions.Password, !connectOptions.IsWindowsAuthentication))
            {
                throw new Exception("Selected database is statistic database. Input other database name and continue.");
            }

            // Same order as the queue branch of CreateDatabase: DeleteOldDBObject reads the old id
            // before QueueDatabaseId is overwritten.
            Guid databaseObjectID = StatQueueDatabases.CreateDbObjectID(connectOptions, false);
            StatQueueDatabases.DeleteOldDBObject(config, connectOptions, databaseObjectID, false);
            config.QueueDatabaseId = databaseObjectID;
            config.Update();
        }

        /// <summary>
        /// Returns false only when the configured queue database object exists, is an
        /// MLQueueDatabase and matches both name and server ignoring case. Any exception during the
        /// lookup is swallowed and yields true, so the check passes when it cannot be made.
        /// </summary>
        private static bool IsStatDbNotQueue(string server, string database)
        {
            bool isNotQueueDb = true;
            try
            {
                var dbObj = SPFarm.Local.GetObject(MLConfig.Local.QueueDatabaseId);
                if (dbObj != null && dbObj is MLQueueDatabase)
                {
                    var queueDb = dbObj as MLQueueDatabase;
                    if (queueDb.Name.ToUpper().Equals(database.ToUpper()) && queueDb.Server.Name.ToUpper().Equals(server.ToUpper()))
                    {
                        isNotQueueDb = false;
                    }
                }
            }
            catch { }

            return isNotQueueDb;
        }

        /// <summary>
        /// Counts a database as usable when at least one base table named hits or urls exists; a
        /// count of 0, a failed connection or any other exception gives false. The connection
        /// string uses a trusted connection for Windows authentication and the entered login
        /// otherwise, both with a 15-second timeout.
        /// </summary>
        private static bool IsValidDataBase(MLDatabaseConnectionOptions dbConnectOptions)
        {
            bool result = true;
            string connectionString = string.Format("Data Source={0};Initial Catalog={1};Trusted_Connection=yes;App=Windows SharePoint Services;Timeout=15", dbConnectOptions.ServerName, dbConnectOptions.DatabaseName);
            if (!dbConnectOptions.IsWindowsAuthentication)
            {
                connectionString = string.Format("Data Source={0};Initial Catalog={1};Trusted_Connection=false;User ID={2};Password={3};Timeout=15", dbConnectOptions.ServerName, dbConnectOptions.DatabaseName, dbConnectOptions.UserName, dbConnectOptions.Password);
            }

            try
            {
                using (MLSqlSession session = new MLSqlSession(connectionString))
                {
                    using (SqlCommand command = new SqlCommand("select count(*) from INFORMATION_SCHEMA.TABLES where TABLE_TYPE='BASE TABLE' and (TABLE_NAME='hits' or TABLE_NAME='urls')"))
                    {
                        using (SqlDataReader reader = session.ExecuteReader(command))
                        {
                            reader.Read();
                            if (reader.GetInt32(0) <= 0)
                            {
                                result = false;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        private static void RunMigrationScript(List<MLSiteAssociationResult> siteAssociations)
        {
            StringBuilder migrationScript = new StringBuilder();
            migrationScript.Append(Sql.MigrationScript);

            StringBuilder changes = new StringBuilder();
            var webAppPerformedList = new List<Guid>();
            for (int i = 0; i < siteAssociations.Count; i++)
            {
                // A site row is mapped only when the user chose a target whose id differs; an
                // empty NewSite.SiteId or an unchanged id produces no statement.
                if (!siteAssociations[i].NewSite.SiteId.Equals(Guid.Empty))
                {
                    if (!siteAssociations[i].NewSite.SiteId.Equals(siteAssociations[i].OldSite.SiteId))
                    {
                        changes.AppendFormat("INSERT INTO @SiteGuids VALUES ('{0}', '{1}')", siteAssociations[i].OldSite.SiteId, siteAssociations[i].NewSite.SiteId);
                        changes.AppendLine();
                    }
                }
                // Web application mappings are written once per old web application id. Example:
                // two associations that both move web app A to B give one INSERT for A. An old id
                // is recorded only when a row is written, so an association with an empty or
                // identical new id leaves it open for a later association.
                if (!webAppPerformedList.Contains(siteAssociations[i].OldSite.WebAppId))
                {
                    if (!siteAssociations[i].NewSite.WebAppId.Equals(Guid.Empty))
                    {
                        if (!siteAssociations[i].NewSite.WebAppId.Equals(siteAssociations[i].OldSite.WebAppId))
                        {
                            changes.AppendFormat("INSERT INTO @WebAppGuids (OldWebAppGuid, NewWebAppGuid) VALUES ('{0}', '{1}')", siteAssociations[i].OldSite.WebAppId, siteAssociations[i].NewSite.WebAppId);
                            changes.AppendLine();
                            webAppPerformedList.Add(siteAssociations[i].OldSite.WebAppId);
                        }
                    }
                }
                
            }

            migrationScript.Replace("/*Changes*/", changes.ToString());
            
            // RunWithElevatedPrivileges runs the delegate with SharePoint's elevated identity, so
            // the script is executed under that account.
            SPSecurity.RunWithElevatedPrivileges(new SPSecurity.CodeToRunElevated(delegate()
            {
                string connectionString = MLConfig.Local.StatDatabase.DatabaseConnectionString;
                try
                {
                    using (MLSqlSession session = new MLSqlSession(connectionString))
                    {
                        using (SqlCommand command = new SqlCommand(migrationScript.ToString()))
                        {
                            session.ExecuteNonQuery(command);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("There is an error while performing migration script. {0}", ex.ToString()));
                }
            }));
        }

        /// <summary>
        /// Matches each row of the database's sites table with the farm's site collections by site
        /// id. A matched collection is removed from the farm list and its row skipped; an unmatched
        /// row becomes an unknown site with its URL shortened by TruncateUrl. Example: farm sites
        /// {S1, S2} and rows {S1, S3} give unknown {S3} and unused {S2}.
        /// </summary>
        private static List<MLSiteDescription> GetUnknownSites(MLDatabaseConnectionOptions dbConnectOpt, out List<MLSiteDescription> unusedSiteCollections)
        {
            List<MLSiteDescription> unknownSites = new List<MLSiteDescription>();

            List<MLSiteDescription> sitesCollectionList = StatQueueDatabases.GetSiteCollectionsFromOm();

            try
            {
                using (MLSqlSession session = new MLSqlSession(dbConnectOpt.ConnectionString))
                {
                    using (SqlCommand command = new SqlCommand("select [siteid],[url],[webappid] from [dbo].[sites]"))
                    {
                        using (SqlDataReader reader = session.ExecuteReader(command))
                        {
                            // Any exception, including a failed connection or an id that new Guid
                            // cannot parse, ends the loop silently. Rows read so far are kept, and
                            // if no row was read the whole farm list is returned as unused.
                            while (reader.Read())
                            {
                                string siteid = reader["siteid"].ToString();
                                string siteUrl = TruncateUrl(reader["url"].ToString());
                                string webappid = reader["webappid"].ToString();
                                Guid SiteGuid = new Guid(siteid);
                                if (sitesCollectionList.Exists(site => site.SiteId == SiteGuid))
                                {
                                    // Because the matched entry is removed, a second row with the
                                    // same site id finds no match and is listed as unknown.
                                    sitesCollectionList.RemoveAll(site => site.SiteId == SiteGuid);
                                    continue;
                                }
                                Guid WebAppGuid = new Guid(webappid);
                                unknownSites.Add(new MLSiteDescription() { SiteId = SiteGuid, SiteUrl = siteUrl, WebAppId = WebAppGuid });
                            }
                        }
                    }
                }
            }
            catch { }

            unusedSiteCollections = sitesCollectionList;
            return unknownSites;
        }

        /// <summary>
        /// Walks every web service, web application and site collection of the local farm and
        /// records each site's id, URL and web application id. Each SPSite is disposed in the
        /// finally block after its values are copied.
        /// </summary>
        private static List<MLSiteDescription> GetSiteCollectionsFromOm()
        {
            List<MLSiteDescription> result = new List<MLSiteDescription>();
            SPWebServiceCollection webServicesCollection = new SPWebServiceCollection(SPFarm.Local);
            if (webServicesCollection != null)
            {
                foreach (SPWebService wbService in webServicesCollection)
                {
                    if (wbService.WebApplications != null)
                    {
                        foreach (SPWebApplication wbApp in wbService.WebApplications)
                        {
                            if (wbApp.Sites != null)
                            {
                                foreach (SPSite site in wbApp.Sites)
                                {
                                    try
                                    {
                                        if (site == null)
                                        {
                                            continue;
                                        }
                                        result.Add(new MLSiteDescription() { SiteId = site.ID, SiteUrl = site.Url, WebAppId = site.WebApplication.Id });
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
            return result;
        }

        /// <summary>
        /// URLs shorter than 128 characters come back unchanged; longer ones keep the first and
        /// last 50 characters joined by "...", so a 200-character URL becomes 103 characters. A URL
        /// of exactly 128 characters is shortened too.
        /// </summary>
        private static string TruncateUrl(string s)
        {
            if (s.Length < 128)
            {
                return s;
            }
            return s.Substring(0, 50) + "..." + s.Substring(s.Length - 50);
        }

        /// <summary>
        /// Repeats the queue-name check, then requires a hits or urls table through IsValidDataBase
        /// before creating the farm object. The previous statistics object is deleted only when its
        /// id differs from the new one, with errors ignored, and the new id is saved with
        /// config.Update.
        /// </summary>
        private static void ConnectStatisticsDatabase(MLDatabaseConnectionOptions dbOpt)
        {
            if (!StatQueueDatabases.IsStatDbNotQueue(dbOpt.ServerName, dbOpt.DatabaseName))
                throw new Exception("Stat db must be not queue db");
            if (!StatQueueDatabases.IsValidDataBase(dbOpt))
                throw new Exception("Stat db not exist");

            // create database object
            Guid statDatabaseId = MLStatDatabase.Create(dbOpt.ServerName, dbOpt.DatabaseName, dbOpt.UserName, dbOpt.Password);

            MLConfig config = MLConfig.Local;
            if (config.StatDatabaseId != Guid.Empty)
            {
                if (config.StatDatabaseId != statDatabaseId)
                {
                    try
                    {
                        ((MLStatDatabase)Microsoft.SharePoint.Administration.SPFarm.Local.GetObject(config.StatDatabaseId)).Delete();
                    }
                    catch { }
                }
            }

            config.StatDatabaseId = statDatabaseId;
            config.Update();
            
        }

        private static void ConnectDatabase(MLDatabaseConnectionOptions dbOpt, bool isStatDatabase)
        { 
        }
        #endregion

        #region Detach db

        /// <summary>
        /// Unlike create and connect, detach also disables its own button; all three come back in
        /// DbWorker_RunWorkerCompleted.
        /// </summary>
        private void detachBtn_Click(object sender, EventArgs e)
        {
            this.progressTimer.Start();
            this.detachDbWorker.RunWorkerAsync(this.GetConnectionOptions());
            this.createBtn.Enabled = false;
            this.connectBtn.Enabled = false;
            this.detachBtn.Enabled = false;
        }

        private void DetachDbWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            MLDatabaseConnectionOptions connectOptions = (MLDatabaseConnectionOptions)e.Argument;

            // Picks the database kind from the radio button and reports one step; an exception
            // from Detach ends up in e.Error of the completion handler.
            if (this.statDBRadioBtn.Checked)
            {
                (sender as BackgroundWorker).ReportProgress(0, "Detaching statistics database");
                StatQueueDatabases.DetachDatabase(connectOptions, true);
            }
            else
            {
                (sender as BackgroundWorker).ReportProgress(0, "Detaching queue database");
                StatQueueDatabases.DetachDatabase(connectOptions, false);
            }
        }

        /// <summary>
        /// Calls the static Detach of MLStatDatabase or MLQueueDatabase, depending on the kind.
        /// </summary>
        private static void DetachDatabase(MLDatabaseConnectionOptions connectOptions, bool isStatDatabase)
        {
            if (isStatDatabase)
            {
                MLStatDatabase.Detach();
            }
            else
            {
                MLQueueDatabase.Detach();
            }
        }
        #endregion

        /// <summary>
        /// Returns the id of the farm database object that Create gives for the server, database
        /// and credentials; callers compare it with the configured id to decide whether the old
        /// object is deleted.
        /// </summary>
        private static Guid CreateDbObjectID(MLDatabaseConnectionOptions connectOptions, bool isStatDatabase)
        {
            if (isStatDatabase)
            {
                return MLStatDatabase.Create(connectOptions.ServerName, connectOptions.DatabaseName, connectOptions.UserName, connectOptions.Password);
            }
            else
            {
                return MLQueueDatabase.Create(connectOptions.ServerName, connectOptions.DatabaseName, connectOptions.UserName, connectOptions.Password);
            }
        }

        /// <summary>
        /// Deletes the previously configured object of the same kind only when an id is stored and
        /// it differs from the new one, so reconnecting the same database keeps its object. Errors
        /// such as a null lookup or a failed cast are swallowed, and the caller goes on to store
        /// the new id.
        /// </summary>
        private static void DeleteOldDBObject(MLConfig config, MLDatabaseConnectionOptions connectOptions, Guid databaseObjectId, bool isStatDatabase)
        {
            Guid oldObjectId = isStatDatabase ? config.StatDatabaseId : config.QueueDatabaseId;
            if (oldObjectId != Guid.Empty)
            {
                if (oldObjectId != databaseObjectId)
                {
                    try
                    {
                        if (isStatDatabase)
                        {
                            ((MLStatDatabase)Microsoft.SharePoint.Administration.SPFarm.Local.GetObject(oldObjectId)).Delete();
                        }
                        else
                        {
                            ((MLQueueDatabase)Microsoft.SharePoint.Administration.SPFarm.Local.GetObject(oldObjectId)).Delete();
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Shows in a message box whether the entered database is a statistics or queue database,
        /// depending on the checked section. sqlAuthRadioBtn.Checked supplies the same
        /// SQL-authentication flag that the connect checks derive from IsWindowsAuthentication, and
        /// the login boxes are passed even under Windows authentication.
        /// </summary>
        private void checkDb_Btn_Click(object sender, EventArgs e)
        {
            string result = "";
            if (this.statDBRadioBtn.Checked)
            {
                result = MLStatDatabase.IsStatDb(this.serverNameStatDB.Text.Trim(), this.dbNameStatDB.Text.Trim(), this.loginTxt.Text.Trim(), this.passwordTxt.Text.Trim(), this.sqlAuthRadioBtn.Checked) ? "It is stat db" : "It is not stat db";
            }
            else 
            {
                result = MLQueueDatabase.IsQueueDb(this.serverNameQueueDB.Text.Trim(), this.dbNameQueueDB.Text.Trim(), this.loginTxt.Text.Trim(), this.passwordTxt.Text.Trim(), this.sqlAuthRadioBtn.Checked) ? "It is queue db" : "It is not queue db";
            }

            MessageBox.Show(result);
        }
    }
}
