/*
 * Exercises MainForm end to end: each fact opens a MainWindow on a fresh farm, sometimes editing
 * farm.xml first through EditXml, presses the form's buttons, then checks the result in farm.xml,
 * the farm's SQL databases, files on disk and the form's grids. The static helpers at the end walk
 * farm.xml, whose root children are objects with Id, Name, Type and Parent attributes, and whose
 * single MLConfig object refers to other objects by id. A dialog that a click opens is answered by
 * a callback registered before that click, because the window's timer acts on each dialog as soon
 * as it shows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using DradeNo.Forms;
using Xunit;
using static DradeNo.Tests.Farm;
using static DradeNo.Tests.MainWindow;

namespace DradeNo.Tests
{
    /// <summary>
    /// MainForm's jobs on the General information, Timer jobs, Policies and ULS log tabs, clicked
    /// in-process on a fresh sample farm; the dialogs they open are answered from a WinForms timer.
    /// </summary>
    public class WindowTestsA
    {
        /// <summary>
        /// Copies the newest queue row (highest Id) into a new row, so each run adds exactly one
        /// row; on an empty queue MAX gives NULL, the comparison matches nothing and no row is
        /// added.
        /// </summary>
        const string Insert = "INSERT INTO [dbo].[MLSTQueue] ([Created], [SiteId], [WebAppId], [Url], [Extension], [UserLogin]) "
            + "SELECT [Created], [SiteId], [WebAppId], [Url], [Extension], [UserLogin] FROM [dbo].[MLSTQueue] WHERE [Id] = (SELECT MAX([Id]) FROM [dbo].[MLSTQueue])";

        [Fact]
        public void GeneralInformationShowsTheFarmAndRefreshes()
        {
            // The constructor returns only after the General information grid holds its
            // disabled-timer row, so every row read below is already loaded; disposing the window
            // closes its forms and disposes the farm.
            using (var w = new MainWindow())
            {
                var xml = w.Farm.Xml();
                XElement stat = Ref(xml, "m_StatDatabaseId"), queue = Ref(xml, "m_QueueDatabaseId");
                var servers = Objects(xml, "SPServer").Select(Name).ToList();
                // The expected database version is the highest number in the StatDatabase_*.sql
                // script names: a name like StatDatabase_7.sql gives "7.sql" after the last
                // underscore and 7 before the dot.
                int version = Directory.GetFiles(w.Farm.PathOf("15", "MAPILab", "SQL"), "StatDatabase_*.sql").Max(f => int.Parse(f.Split('_').Last().Split('.')[0]));
                Assert.Equal(Name(stat), w.Row(CommonStrings.GnrlInfStatDbName));
                Assert.Equal(Name(queue), w.Row(CommonStrings.GnrlInfQueueDbName));
                // The statistics server is found two Parent steps up from the database object in
                // farm.xml.
                Assert.Equal(Name(Parent(xml, Parent(xml, stat))), w.Row(CommonStrings.GnrlInfStatDbServer));
                Assert.Equal(version.ToString(), w.Row(CommonStrings.DbVersion));
                Assert.Equal(w.Farm.Count(Name(stat), "Hits").ToString(), w.Row(CommonStrings.GnrlInfStatHitsRecCount));
                Assert.Equal(string.Join(";", servers), w.Row(CommonStrings.GnrlInfServers));
                Assert.Equal(CommonStrings.LicUnregistered, w.Row(CommonStrings.GnrlInfLicStatus));
                // "-" is what the row shows while no timer service instance is disabled; the
                // activation test below checks the other case.
                Assert.Equal("-", w.Row(CommonStrings.GnrlInfDisabledTimer));
                long queued = w.Farm.Count(Name(queue), "MLSTQueue");
                Assert.Equal(queued.ToString(), w.Row(CommonStrings.GnrlInfQueueRecCount));

                // One copied row in SQL must show as one more queue record once Refresh has
                // reloaded the grid and the disabled-timer row is back.
                w.Farm.Sql(Name(queue), Insert);
                w.Refresh();
                Assert.Equal((queued + 1).ToString(), w.Row(CommonStrings.GnrlInfQueueRecCount));
                // The timestamp is shown as day/month/year in the current culture and must fall
                // between five minutes ago and one second from now.
                var stamp = DateTime.ParseExact(w.Row(CommonStrings.GnrlInfTimestamp), "dd/MM/yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                Assert.InRange(stamp, DateTime.Now.AddMinutes(-5), DateTime.Now.AddSeconds(1));
            }
        }

        [Fact]
        public void ActiveQueriesToCsvListsTheRunningRequest()
        {
            using (var w = new MainWindow())
            {
                // The save dialog is modal, so its answer is registered before the click; the CSV
                // is read as soon as Click returns, so the test relies on the export having
                // written it by then.
                string path = w.Farm.PathOf("queries.csv");
                w.AnswerFile(path);
                w.Click("dbQueriesToCsv");
                var lines = File.ReadAllLines(path).Where(l => l.Length > 0).Select(l => l.Split(',')).ToList();
                // Column positions come from the header line; the export's own query against the
                // statistics database is expected among the running requests.
                int db = Array.IndexOf(lines[0], "database_name"), status = Array.IndexOf(lines[0], "status");
                Assert.Contains(lines.Skip(1), l => l[db] == Name(Ref(w.Farm.Xml(), "m_StatDatabaseId")) && l[status] == "running");
                // The confirmation box is recorded in Messages by the window's timer, with the
                // path formatted into its text.
                Assert.Contains(string.Format(InterfaceStrings.SavedCsvFileMsg, path), w.Messages);
            }
        }

        [Fact]
        public void PopularQueueHitsCountsTheQueueByExtensionAndUser()
        {
            using (var w = new MainWindow())
            {
                string queue = Name(Ref(w.Farm.Xml(), "m_QueueDatabaseId"));
                // Two copies of the newest row give its extension and user pair at least three
                // queue rows.
                w.Farm.Sql(queue, Insert);
                w.Farm.Sql(queue, Insert);
                // Each expected line is "count|extension|user", built from the raw queue rows
                // grouped by that pair and sorted, so the grid is compared regardless of its row
                // order.
                var expected = w.Farm.Sql(queue, "SELECT [Extension], [UserLogin] FROM [dbo].[MLSTQueue]")
                    .GroupBy(r => r["Extension"] + "|" + r["UserLogin"]).Select(g => g.Count() + "|" + g.Key).OrderBy(s => s);
                w.Click("popularQueueBtn");
                var grid = Find<DataGridView>(w.Open<PopularQueueHits>(), "hitsGrid");
                // The dialog fills its grid after it shows, so the test pumps until rows appear.
                w.Until(() => grid.Rows.Count > 0);
                var rows = Table(grid);
                Assert.Equal(expected, rows.Select(r => r[CommonStrings.PopHitsTblCnt] + "|" + r[CommonStrings.PopHitsTblExtension] + "|" + r[CommonStrings.PopHitsTblUser]).OrderBy(s => s));
                var counts = rows.Select(r => int.Parse(r[CommonStrings.PopHitsTblCnt])).ToList();
                // Rows must come sorted by count, highest first, and the top count of 3 is the
                // copied row's group: its original plus the two copies.
                Assert.Equal(counts.OrderByDescending(c => c), counts);
                Assert.Equal(3, counts[0]);
            }
        }

        [Fact]
        public void DatabasesDialogCreatesAStatisticsDatabaseWithSqlAuthentication()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Farm.Xml();
                var old = Ref(xml, "m_StatDatabaseId");
                // The new database goes to the same server as the current statistics database,
                // reached two Parent steps up.
                var dialog = w.Databases(Name(Parent(xml, Parent(xml, old))), "MLStatisticsNew");
                w.Click(dialog, "createBtn");
                // UntilDone waits for the dialog's status to read Completed with the Create button
                // enabled again, then for the General information grid to reload, and fails on any
                // message starting with Error.
                w.UntilDone(dialog);
                xml = w.Farm.Xml();
                var created = Ref(xml, "m_StatDatabaseId");
                Assert.Equal("MLStatisticsNew", Name(created));
                // The SQL login typed in the dialog is stored on the new database object.
                Assert.Equal("sa", (string)created.Element("m_Username"));
                // The previous statistics database object is removed from farm.xml, not merely
                // left unreferenced.
                Assert.DoesNotContain(xml.Root.Elements(), o => Id(o) == Id(old));
                var tables = w.Farm.Sql("MLStatisticsNew", "SELECT [TABLE_NAME] FROM INFORMATION_SCHEMA.TABLES").Select(r => r["TABLE_NAME"]).ToList();
                Assert.Contains("Hits", tables, StringComparer.OrdinalIgnoreCase);
                Assert.Contains("urls", tables, StringComparer.OrdinalIgnoreCase);
                // The additional fields of the farm become columns of the new Hits table.
                Assert.All(Config(xml).Element("m_AdditionalFields").Descendants("m_Name"), f => w.Farm.Sql("MLStatisticsNew", "SELECT COUNT([" + f.Value + "]) FROM [dbo].[Hits]"));
                // General information now names the new database and counts no hits in it.
                Assert.Equal("MLStatisticsNew", w.Row(CommonStrings.GnrlInfStatDbName));
                Assert.Equal("0", w.Row(CommonStrings.GnrlInfStatHitsRecCount));
            }
        }

        [Fact]
        public void DatabasesDialogConnectsAStatisticsDatabaseMappingItsUnknownSites()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Farm.Xml();
                var stat = Ref(xml, "m_StatDatabaseId");
                string db = Name(stat);
                var farmSites = Objects(xml, "SPSiteData").ToList();
                var dbSites = w.Farm.Sql(db, "SELECT [siteid], [url], [webappid] FROM [dbo].[sites]");
                // Unknown sites are in the database's sites table but match no farm site; unused
                // farm sites match no database row. Same compares ids as GUIDs, so text case or
                // format does not matter.
                var unknown = dbSites.Where(d => !farmSites.Any(s => Same(Id(s), d["siteid"]))).ToList();
                var unused = farmSites.Where(s => !dbSites.Any(d => Same(Id(s), d["siteid"]))).ToList();
                var old = unknown.First();
                var target = unused.First();
                Func<string, int> hits = id => w.Farm.Sql(db, "SELECT [SiteId] FROM [dbo].[Hits]").Count(r => Same(r["SiteId"], id));
                // The hits of the unknown site and of its target are summed, since after mapping
                // they all belong to the target; zero would make the checks below prove nothing.
                int moved = hits(old["siteid"]) + hits(Id(target));
                Assert.NotEqual(0, moved);

                List<string> shown = null, offered = null;
                // The callback records each combo's site url from column 0 of its panel row and
                // the choices of the first combo, maps the first unknown site to the first unused
                // farm site, and confirms.
                w.Answer<UnknownSitesForm>(f =>
                {
                    var panel = Find<TableLayoutPanel>(f, "sitesPanel");
                    var combos = All(f).OfType<ComboBox>().ToList();
                    shown = combos.Select(c => panel.GetControlFromPosition(0, panel.GetRow(c)).Text).ToList();
                    offered = combos[0].Items.OfType<MLSiteDescription>().Select(s => s.SiteUrl).ToList();
                    var combo = combos[shown.IndexOf(old["url"])];
                    combo.SelectedItem = combo.Items.OfType<MLSiteDescription>().Single(s => Same(s.SiteId.ToString(), Id(target)));
                    Find<Button>(f, "okBtn").PerformClick();
                });
                var dialog = w.Databases(Name(Parent(xml, Parent(xml, stat))), db);
                w.Click(dialog, "connectBtn");
                w.UntilDone(dialog);
                // Every unknown site is listed, and every unused farm site is offered by its Name.
                Assert.Equal(unknown.Select(d => d["url"]).OrderBy(u => u), shown.OrderBy(u => u));
                Assert.Equal(unused.Select(Name).OrderBy(u => u), offered.OrderBy(u => u));
                var row = w.Farm.Sql(db, "SELECT [siteid], [url], [webappid] FROM [dbo].[sites]").Single(d => d["url"] == old["url"]);
                // The database's sites row for the old url now carries the target's site id and,
                // as web application id, the target object's Parent.
                Assert.True(Same(Id(target), row["siteid"]) && Same((string)target.Attribute("Parent"), row["webappid"]));
                Assert.Equal(moved, hits(Id(target)));
                Assert.Equal(0, hits(old["siteid"]));
                // Connecting keeps this database as the farm's statistics database.
                Assert.Equal(db, Name(Ref(w.Farm.Xml(), "m_StatDatabaseId")));
            }
        }

        [Fact]
        public void DatabasesDialogDetachesTheStatisticsDatabase()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Farm.Xml();
                var stat = Ref(xml, "m_StatDatabaseId");
                long hits = w.Farm.Count(Name(stat), "Hits");
                var dialog = w.Databases(Name(Parent(xml, Parent(xml, stat))), Name(stat));
                w.Click(dialog, "detachBtn");
                // A second click while the database detaches does nothing.
                w.Click(dialog, "detachBtn");
                w.UntilDone(dialog);
                xml = w.Farm.Xml();
                // Detaching clears the reference to the empty GUID and removes the database object
                // from farm.xml, while the SQL database keeps all its hits.
                Assert.Equal(Guid.Empty, Guid.Parse((string)Config(xml).Element("m_StatDatabaseId")));
                Assert.DoesNotContain(xml.Root.Elements(), o => Id(o) == Id(stat));
                Assert.Equal(hits, w.Farm.Count(Name(stat), "Hits"));
                Assert.NotEqual(Name(stat), w.Row(CommonStrings.GnrlInfStatDbName));
            }
        }

        [Fact]
        public void EncryptUsersHidesTheDataOfAllUsers()
        {
            using (var w = new MainWindow())
            {
                string db = Name(Ref(w.Farm.Xml(), "m_StatDatabaseId"));
                // Both tables are read before encryption so each row can be compared with the
                // token Hidden predicts for its values, in the order the queries return them.
                var users = w.Farm.Sql(db, "SELECT [Id], [Login], [FormattedLogin] FROM [dbo].[SPUsers]");
                var versions = w.Farm.Sql(db, "SELECT [Id], [Email] FROM [dbo].[SPUsersVersions]");
                Encrypt(w, null);
                var after = w.Farm.Sql(db, "SELECT [Id], [Login], [FormattedLogin] FROM [dbo].[SPUsers]");
                // Rows are compared as Id followed by the encrypted columns, so a changed Id or
                // row order also fails the check.
                Assert.Equal(users.Select(u => u["Id"] + Hidden(u["Login"]) + Hidden(u["FormattedLogin"])), after.Select(u => u["Id"] + u["Login"] + u["FormattedLogin"]));
                Assert.Equal(versions.Select(v => v["Id"] + Hidden(v["Email"])), w.Farm.Sql(db, "SELECT [Id], [Email] FROM [dbo].[SPUsersVersions]").Select(v => v["Id"] + v["Email"]));
            }
        }

        [Fact]
        public void EncryptUsersHidesTheDataOfOneLogin()
        {
            using (var w = new MainWindow())
            {
                string db = Name(Ref(w.Farm.Xml(), "m_StatDatabaseId"));
                var users = w.Farm.Sql(db, "SELECT [Id], [Login], [FormattedLogin] FROM [dbo].[SPUsers]");
                // The login to encrypt is the text after the first '|' of the first login holding
                // one, so "a|b|c" gives "b|c".
                string login = users.Select(u => u["Login"]).First(l => l.Contains("|"));
                login = login.Substring(login.IndexOf('|') + 1);
                Encrypt(w, login);
                // Logins are matched by their ending, case-insensitively; Assert.Single makes sure
                // exactly one user is affected, so every other row must stay unchanged.
                Func<Dictionary<string, string>, bool> match = u => u["Login"].EndsWith(login, StringComparison.OrdinalIgnoreCase);
                Assert.Single(users, u => match(u));
                var expected = users.Select(u => u["Id"] + (match(u) ? Hidden(u["Login"]) + Hidden(u["FormattedLogin"]) : u["Login"] + u["FormattedLogin"]));
                Assert.Equal(expected, w.Farm.Sql(db, "SELECT [Id], [Login], [FormattedLogin] FROM [dbo].[SPUsers]").Select(u => u["Id"] + u["Login"] + u["FormattedLogin"]));
            }
        }

        [Fact]
        public void ActivateTimerInstancesBringsStoppedInstancesOnline()
        {
            // farm.xml is edited before the window opens, so MainForm starts with every timer
            // service instance marked Disabled.
            using (var w = new MainWindow(EditXml(x => Objects(x, "SPTimerServiceInstance").ToList().ForEach(i => i.SetAttributeValue("Status", "Disabled")))))
            {
                var xml = w.Farm.Xml();
                // The row lists the names of the instances' parents joined by "; ".
                Assert.Equal(string.Join("; ", Objects(xml, "SPTimerServiceInstance").Select(i => Name(Parent(xml, i)))), w.Row(CommonStrings.GnrlInfDisabledTimer));
                w.Click("activateTimerBtn");
                // farm.xml is read straight after the click, so the test relies on activation
                // being done when Click returns; an instance with no Status attribute counts as
                // Online.
                Assert.All(Objects(w.Farm.Xml(), "SPTimerServiceInstance"), i => Assert.Equal("Online", (string)i.Attribute("Status") ?? "Online"));
                w.Refresh();
                // The disabled-timer row returns to "-" only after Refresh reloads it.
                Assert.Equal("-", w.Row(CommonStrings.GnrlInfDisabledTimer));
            }
        }

        [Fact]
        public void TimerJobsListTheAddOnsJobsAndRefresh()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Farm.Xml();
                // Every job listed in Additional.xml has a row; a job without a farm object shows
                // as not deployed.
                var rows = w.Jobs();
                foreach (string name in Jobs().Values)
                {
                    var row = rows.Single(r => r[CommonStrings.JobsTblJobName] == name);
                    var job = Job(xml, name);
                    if (job == null)
                    {
                        Assert.Equal(CommonStrings.JobsNotDeployed, row[CommonStrings.JobsTblStatus]);
                        continue;
                    }
                    Assert.Equal(Disabled(job) ? CommonStrings.Disabled : CommonStrings.Enabled, row[CommonStrings.JobsTblEnabled]);
                    var server = job.Element("m_Server");
                    // A server element with the Null attribute means any server; otherwise its
                    // text is the id of the server object whose name is shown.
                    Assert.Equal(server.Attribute("Null") != null ? CommonStrings.Any : Name(Obj(xml, server.Value)), row[CommonStrings.JobsTblServer]);
                }
                // A change made elsewhere in the farm shows after Refresh.
                string changed = Jobs().Values.First(n => Job(xml, n) != null);
                // The change goes through the SharePoint object model on SPFarm.Local, outside
                // MainForm, so only the Refresh button can bring it into the grid.
                var definition = (Microsoft.SharePoint.Administration.SPJobDefinition)Microsoft.SharePoint.Administration.SPFarm.Local.GetObject(Guid.Parse(Id(Job(xml, changed))));
                definition.IsDisabled = !definition.IsDisabled;
                definition.Update();
                w.Click("refreshJobs");
                w.Until(w.Idle);
                Assert.Equal(definition.IsDisabled ? CommonStrings.Disabled : CommonStrings.Enabled, w.Job(changed)[CommonStrings.JobsTblEnabled]);

                // A load that fails is reported, and the tab is not left loading.
                Microsoft.SharePoint.Administration.SPFarm.Local.TimerService.Delete();
                // Deleting the timer service makes the next load fail; ClickAndWait requires
                // exactly one message, and its Settle also requires that no tab is left loading.
                Assert.StartsWith("There was an error while retrieving timer jobs.", w.ClickAndWait("refreshJobs", 1)[0]);
            }
        }

        [Fact]
        public void EnableJobsEnablesTheSelectedJobs()
        {
            // Starts from deployed jobs that are disabled and expects each to end enabled.
            SwitchJobs("enableJobs", false);
        }

        [Fact]
        public void DisableJobsDisablesTheSelectedJobs()
        {
            // Starts from deployed jobs that are enabled and expects each to end disabled.
            SwitchJobs("disableJobs", true);
        }

        [Fact]
        public void RunNowRunsTheSelectedEnabledJobs()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Farm.Xml();
                string queue = Name(Ref(xml, "m_QueueDatabaseId")), stat = Name(Ref(xml, "m_StatDatabaseId"));
                string processing = Jobs().Single(j => j.Key.EndsWith("QueueProcessingJob")).Value;
                // The first deployed disabled job is selected together with the processing job, to
                // show that Run now skips disabled jobs; First throws if the farm has none.
                string disabled = Jobs().Values.First(n => Job(xml, n) != null && Disabled(Job(xml, n)));
                var skipped = Config(xml).Element("m_Policies").Element("disabledSiteCollections").Elements().Select(i => i.Value).ToList();
                // Queue rows of site collections listed in the disabledSiteCollections policy are
                // not counted as new hits.
                int processed = w.Farm.Sql(queue, "SELECT [SiteId] FROM [dbo].[MLSTQueue]").Count(r => !skipped.Any(s => Same(s, r["SiteId"])));
                long hits = w.Farm.Count(stat, "Hits");
                w.Jobs(processing, disabled);
                w.Click("runNowJobs");
                w.Until(w.Idle);
                var after = w.Farm.Xml();
                // The processing job gains exactly one history entry, and it succeeded; the
                // disabled job gains none.
                Assert.Equal(Runs(xml, processing).Count + 1, Runs(after, processing).Count);
                Assert.Equal("Succeeded", Runs(after, processing).Last().Element("m_Status").Value);
                Assert.Equal(Runs(xml, disabled).Count, Runs(after, disabled).Count);
                // The queue is emptied entirely, skipped rows included, while hits grow only by
                // the rows of sites not skipped.
                Assert.Equal(0, w.Farm.Count(queue, "MLSTQueue"));
                Assert.Equal(hits + processed, w.Farm.Count(stat, "Hits"));
                Assert.InRange(DateTime.Parse(w.Job(processing)[CommonStrings.JobsTblLastRunTime]), DateTime.Now.AddMinutes(-5), DateTime.Now.AddSeconds(1));
            }
        }

        [Fact]
        public void HistoryShowsTheRunsOfTheSelectedJobsNewestFirst()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Farm.Xml();
                var names = Jobs().Values.Where(n => Job(xml, n) != null).ToArray();
                // History start times are stored in round-trip UTC form; converted to local time
                // and joined with the status, they must match the grid's rows as a set.
                var expected = names.SelectMany(n => Runs(xml, n)).Select(i =>
                    DateTime.Parse(i.Element("m_StartTime").Value, null, DateTimeStyles.RoundtripKind).ToLocalTime() + " " + i.Element("m_Status").Value).OrderBy(s => s);
                w.Jobs(names);
                w.Click("showHistoryJobs");
                var grid = w.Open<JobHistoryForm>().HistroryGrid;
                w.Until(() => w.Idle() && grid.Rows.Count > 0);
                Assert.Equal(expected, Table(grid).Select(r => DateTime.Parse(r[CommonStrings.JobsTblStartTime]) + " " + r[CommonStrings.JobsTblStatus]).OrderBy(s => s));
                // The grid's start cells hold DateTime values, and they must run from newest to
                // oldest.
                var starts = grid.Rows.Cast<DataGridViewRow>().Select(r => (DateTime)r.Cells[CommonStrings.JobsTblStartTime].Value).ToList();
                Assert.Equal(starts.OrderByDescending(s => s), starts);
            }
        }

        [Fact]
        public void RecreateRecreatesTheSelectedJobKeepingItsSettings()
        {
            using (var w = new MainWindow())
            {
                string name = Jobs().Single(j => j.Key.EndsWith("ClearStatisticsJob")).Value;
                var before = Job(w.Farm.Xml(), name);
                w.Jobs(name);
                // Recreate asks for confirmation in a message box, answered Yes before the click.
                w.AnswerMessage("Yes");
                w.Click("recreateJob");
                w.Until(w.Idle);
                var after = Job(w.Farm.Xml(), name);
                // A recreated job is a new farm object under the same name.
                Assert.NotEqual(Id(before), Id(after));
                Assert.Equal(Name(before), Name(after));
                // The job's own settings (its public fields), its schedule and its state are kept.
                foreach (var setting in before.Elements().Where(e => !e.Name.LocalName.StartsWith("m_") || e.Name == "m_Schedule" || e.Name == "m_IsDisabled"))
                {
                    // Compared as whole XML text, so any change in a kept setting, including its
                    // children, fails.
                    Assert.Equal(setting.ToString(), after.Element(setting.Name).ToString());
                }
                // The grid still lists the job after it is recreated.
                Assert.NotNull(w.Job(name));
            }
        }

        [Fact]
        public void ChangeServerBindsTheSelectedJobToTheChosenServer()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Farm.Xml();
                // Only a deployed job bound to no server (Null attribute) fits, so the dialog must
                // preselect Any.
                string name = Jobs().Values.First(n => Job(xml, n) != null && Job(xml, n).Element("m_Server").Attribute("Null") != null);
                // A server with no m_Role element also qualifies, since the cast then gives null.
                var server = Objects(xml, "SPServer").First(s => (string)s.Element("m_Role") != "Invalid");
                string preselected = null;
                w.Answer<TimerJobServer>(f =>
                {
                    var combo = Find<ComboBox>(f, "serverCmbBx");
                    preselected = combo.SelectedItem.ToString();
                    combo.SelectedItem = Name(server);
                    Find<Button>(f, "okBtn").PerformClick();
                });
                w.Jobs(name);
                w.Click("changeServerBtn");
                w.Until(w.Idle);
                Assert.Equal(CommonStrings.Any, preselected);
                // The job's m_Server now holds the chosen server's id as text, and the grid shows
                // that server's name.
                Assert.Equal(Id(server), (string)Job(w.Farm.Xml(), name).Element("m_Server"));
                Assert.Equal(Name(server), w.Job(name)[CommonStrings.JobsTblServer]);
            }
        }

        [Fact]
        public void LastRunLogsToZipSavesTheLogsOfTheLastRun()
        {
            // The job's display name is looked up before the window exists, since its history
            // entry is added to farm.xml before MainForm loads.
            string name = Jobs().Single(j => j.Key.EndsWith("QueueProcessingJob")).Value;
            // The last run spans the times of the second and third log files.
            var times = LogTimes(Farm.Root, "stubs", "farm").Values.OrderBy(t => t).ToList();
            // The run spans from five minutes before the second log file's time to five minutes
            // after the third's, taken from the log files under Farm.Root's stubs/farm folder.
            DateTime from = times[1].AddMinutes(-5), to = times[2].AddMinutes(5);
            // The added entry is stored in UTC round-trip form like the farm's other history
            // entries and marked Succeeded, so it becomes the job's last run.
            using (var w = new MainWindow(EditXml(x => Job(x, name).Element("m_HistoryEntries").Add(new XElement("Item",
                new XElement("m_StartTime", from.ToUniversalTime().ToString("o")), new XElement("m_EndTime", to.ToUniversalTime().ToString("o")),
                new XElement("m_ServerName", "localhost"), new XElement("m_WebApplicationName"), new XElement("m_Status", "Succeeded"),
                new XElement("m_ErrorMessage", new XAttribute("Null", "true")))))))
            {
                // Expected files are the farm home's logs whose name time falls inside the run;
                // there must be at least one.
                var expected = LogTimes(w.Farm.Home).Where(l => l.Value >= from && l.Value <= to).Select(l => l.Key).OrderBy(f => f).ToList();
                Assert.NotEmpty(expected);
                string zip = w.Farm.PathOf("logs.zip");
                w.Jobs(name);
                w.AnswerFile(zip);
                w.Click("button1");
                // The zip is written after the save dialog closes, so the test waits until the
                // file exists and no tab is loading.
                w.Until(() => w.Idle() && File.Exists(zip));
                using (var archive = Ionic.Zip.ZipFile.Read(zip))
                {
                    Assert.Equal(expected, archive.Entries.Select(e => Path.GetFileName(e.FileName)).OrderBy(f => f));
                    // Each entry's uncompressed size must equal the size of the log file of that
                    // name in the farm's Logs folder.
                    Assert.All(archive.Entries, e => Assert.Equal(new FileInfo(w.Farm.PathOf("Logs", Path.GetFileName(e.FileName))).Length, e.UncompressedSize));
                }
            }
        }

        [Fact]
        public void PoliciesTabShowsThePoliciesAndFiltersOfTheFarm()
        {
            using (var w = new MainWindow())
            {
                // Index 2 is the Policies tab.
                w.Tab(2);
                var config = Config(w.Farm.Xml());
                var policies = config.Element("m_Policies");
                Assert.Equal(policies.Element("disabledReports").Elements().Select(i => i.Value), w.Get<ListBox>("disabledReports").Items.Cast<string>());
                // Data types with an MLSecurity entry in Additional.xml show that entry's name,
                // others their own display name, each followed by its checked state.
                var names = Additional().Descendants("MLSecurity").ToDictionary(s => (string)s.Attribute("type"), s => (string)s.Attribute("name"));
                var expected = policies.Descendants("reportSecurityDataTypeCollection").Descendants("Item").Select(i =>
                    (names.TryGetValue(i.Element("m_Command").Value, out string n) ? n : i.Element("m_DisplayName").Value) + "=" + (bool)i.Element("m_Value"));
                var types = w.Get<CheckedListBox>("dataTypesPermissions");
                Assert.Equal(expected, Enumerable.Range(0, types.Items.Count).Select(i => types.Items[i] + "=" + types.GetItemChecked(i)));
                var others = Table(w.Get<DataGridView>("othersPermissionsDataGridView"));
                foreach (var policy in policies.Elements().Where(p => p.Name != "disabledReports" && p.Name != "reportSecurityDataTypeCollection"))
                {
                    // A policy with child items shows them joined by "; "; a plain policy shows
                    // its text, compared case-insensitively.
                    string value = policy.HasElements ? string.Join("; ", policy.Elements().Select(i => i.Value)) : policy.Value;
                    Assert.Contains(others, r => r[CommonStrings.PoliciesTblName] == policy.Name.LocalName && string.Equals(r[CommonStrings.PoliciesTblValue], value, StringComparison.OrdinalIgnoreCase));
                }
                var fields = new[] { "FieldId", "Relop", "Expression", "IgnoreForEvents" };
                // Each filter rule is reduced to its FieldId, Relop, Expression and
                // IgnoreForEvents values, and the grid must list the same rules in the farm's
                // order.
                var rules = config.Element("m_EffectiveDataFilterRules").Element("m_Rules").Elements().Select(r => string.Join("|", fields.Select(f => r.Element("m_" + f).Value)));
                var filters = Table(w.Get<DataGridView>("globalFiltersGrd")).Select(r => string.Join("|", fields.Select(f => r[f])));
                Assert.Equal(rules, filters, StringComparer.OrdinalIgnoreCase);
            }
        }

        [Fact]
        public void UlsLogShowsTheAddOnsEntriesOfADateWindowPerLevel()
        {
            using (var w = new MainWindow())
            {
                // Index 3 is the ULS log tab.
                w.Tab(3);
                var times = LogTimes(w.Farm.Home).Values.OrderBy(t => t).ToList();
                // The query window runs from half an hour after the earliest log file's time to
                // half an hour after the latest's.
                DateTime from = times[0].AddMinutes(30), to = times.Last().AddMinutes(30);
                // Each log line after the header is split on tabs: column 0 is the time, 3 the
                // area, 5 the event id and 6 the level; only the add-on's area and event ids
                // starting with one of the listed prefixes are kept.
                var entries = Directory.GetFiles(w.Farm.PathOf("Logs"), "*.log").SelectMany(f => File.ReadLines(f).Skip(1)).Select(l => l.Split('\t'))
                    .Select(f => new { Time = DateTime.ParseExact(f[0].Trim(), "MM/dd/yyyy HH:mm:ss.ff", CultureInfo.InvariantCulture), Area = f[3].Trim(), Event = f[5].Trim(), Level = f[6].Trim() })
                    .Where(e => e.Time >= from && e.Time <= to && e.Area == "HarePoint Analytics"
                        && new[] { "rv", "sv", "ds", "ak", "em", "vk", "ip" }.Any(p => e.Event.StartsWith(p, StringComparison.OrdinalIgnoreCase))).ToList();
                w.Get<DateTimePicker>("LogFrom").Value = from;
                w.Get<DateTimePicker>("LogTo").Value = to;
                var levels = w.Get<ComboBox>("levelCmbBx");
                var counts = new List<int>();
                foreach (string level in levels.Items.Cast<string>().ToList())
                {
                    // Level names in the combo parse as MsgLevel values; All keeps every entry,
                    // any other level keeps entries of that rank or higher.
                    int rank = (int)Enum.Parse(typeof(MLULSLogsInfo.MsgLevel), level);
                    var expected = entries.Where(e => rank == (int)MLULSLogsInfo.MsgLevel.All || (int)Enum.Parse(typeof(MLULSLogsInfo.MsgLevel), e.Level) >= rank)
                        .Select(e => e.Time + " " + e.Event + " " + e.Level).OrderBy(s => s).ToList();
                    levels.SelectedItem = level;
                    w.Click("GetLogBtn");
                    // The button is disabled while a query runs, so the test waits until it is
                    // enabled again.
                    w.Until(() => w.Idle() && w.Get<Button>("GetLogBtn").Enabled);
                    var rows = Table(w.Get<DataGridView>("ulsLogDataGridView"));
                    Assert.Equal(expected, rows.Select(r => DateTime.Parse(r[CommonStrings.UlsTblTime]) + " " + r[CommonStrings.UlsTblEventId] + " " + r[CommonStrings.UlsTblLevel]).OrderBy(s => s));
                    counts.Add(rows.Count);
                }
                // The combo's levels run from least to most restrictive, so row counts must never
                // grow and the last must be smaller than the first.
                Assert.Equal(counts.OrderByDescending(c => c), counts);
                Assert.True(counts.First() > counts.Last());

                // A query that fails is reported, and the button works again.
                Directory.Delete(w.Farm.PathOf("Logs"), true);
                // With the Logs folder deleted the query fails; exactly one message is expected
                // and the button must be usable again.
                Assert.StartsWith("There was an error while retrieving log records.", w.ClickAndWait("GetLogBtn", 1)[0]);
                Assert.True(w.Get<Button>("GetLogBtn").Enabled);
            }
        }

        /// <summary>Enables or disables the deployed jobs that are in the other state.</summary>
        static void SwitchJobs(string button, bool disable)
        {
            using (var w = new MainWindow())
            {
                var xml = w.Farm.Xml();
                // Only deployed jobs not already in the target state are chosen, and at least one
                // must exist for the test to mean anything.
                var names = Jobs().Values.Where(n => Job(xml, n) != null && Disabled(Job(xml, n)) != disable).ToArray();
                Assert.NotEmpty(names);
                w.Jobs(names);
                w.Click(button);
                w.Until(w.Idle);
                // Both farm.xml and the grid must show the new state for every chosen job.
                Assert.All(names, n => Assert.Equal(disable, Disabled(Job(w.Farm.Xml(), n))));
                Assert.All(names, n => Assert.Equal(disable ? CommonStrings.Disabled : CommonStrings.Enabled, w.Job(n)[CommonStrings.JobsTblEnabled]));
            }
        }

        static void Encrypt(MainWindow w, string login)
        {
            // Click returns before the Encryption dialog is used, so Open waits for it to show and
            // the test drives it directly.
            w.Click("encryptBtn");
            var form = w.Open<Encryption>();
            // A null login selects all users with an empty login box; otherwise the single-user
            // option with that login.
            Find<RadioButton>(form, login == null ? "allUsersRb" : "singleUserRb").Checked = true;
            Find<TextBox>(form, "loginTxt").Text = login ?? string.Empty;
            // The confirmation box is answered Yes, registered before the dialog's Encrypt button
            // is clicked.
            w.AnswerMessage("Yes");
            w.Click(form, "encryptBtn");
            // The dialog's button is enabled again once encryption has finished.
            w.Until(() => Find<Button>(form, "encryptBtn").Enabled);
            Assert.DoesNotContain(w.Messages, m => m.Contains("error"));
        }

        /// <summary>The encryption's token of a value; values holding Hidden or Anonymous stay as they are.</summary>
        static string Hidden(string value)
        {
            if (value.Contains("Hidden") || value.Contains("Anonymous"))
            {
                return value;
            }
            using (var md5 = MD5.Create())
            {
                // The token is the first four bytes of the MD5 hash of the value in the system's
                // default encoding, as upper-case hex: bytes 0A, FF, 10, 2B give "[Hidden:
                // 0AFF102B]".
                return "[Hidden: " + string.Concat(md5.ComputeHash(Encoding.Default.GetBytes(value)).Take(4).Select(b => b.ToString("X2"))) + "]";
            }
        }

        /// <summary>Each ULS log file of a farm folder with the time in its name (SERVER-yyyyMMdd-HHmm).</summary>
        static Dictionary<string, DateTime> LogTimes(params string[] farm)
        {
            // The last two dash-separated parts of a file name are joined as yyyyMMddHHmm, so a
            // server name containing dashes still parses; the parts of farm are combined into the
            // folder holding Logs.
            return Directory.GetFiles(Path.Combine(Path.Combine(farm), "Logs"), "*.log").ToDictionary(Path.GetFileName,
                f => DateTime.ParseExact(string.Concat(Path.GetFileNameWithoutExtension(f).Split('-').Reverse().Take(2).Reverse()), "yyyyMMddHHmm", null));
        }

        /// <summary>Changes the farm's farm.xml before the window opens.</summary>
        static Action<Farm> EditXml(Action<XDocument> change) => farm =>
        {
            // Runs as the window's arrange step, before MainForm is created, so the form loads the
            // edited file.
            var xml = XDocument.Load(farm.PathOf("farm.xml"));
            change(xml);
            xml.Save(farm.PathOf("farm.xml"));
        };

        /// <summary>
        /// Additional.xml is read from the project's source folder under Farm.Root; job names and
        /// data type names both come from it.
        /// </summary>
        static XDocument Additional() => XDocument.Load(Path.Combine(Farm.Root, "src", "DradeNo", "Additional.xml"));

        /// <summary>The add-on's jobs of Additional.xml: class name, display name.</summary>
        static Dictionary<string, string> Jobs() => Additional().Descendants("MLJob").ToDictionary(j => (string)j.Attribute("type"), j => (string)j.Attribute("name"));

        static XElement Job(XDocument xml, string name)
        {
            // Single throws when the display name is unknown or shared by two jobs.
            string type = Jobs().Single(j => j.Value == name).Key + ",";
            // Object Type attributes start with the class name followed by a comma, so the comma
            // keeps one class name from matching a longer one; null means the job is not deployed.
            return xml.Root.Elements().SingleOrDefault(o => ((string)o.Attribute("Type")).StartsWith(type));
        }

        /// <summary>
        /// Throws when the job is not deployed, since Job then returns null.
        /// </summary>
        static List<XElement> Runs(XDocument xml, string job) => Job(xml, job).Elements("m_HistoryEntries").Elements().ToList();

        /// <summary>
        /// The explicit cast throws if m_IsDisabled is missing.
        /// </summary>
        static bool Disabled(XElement job) => (bool)job.Element("m_IsDisabled");

        /// <summary>
        /// Ids are compared as GUIDs through Same; Single throws when no object or several match.
        /// </summary>
        static XElement Obj(XDocument xml, string id) => xml.Root.Elements().Single(o => Same(Id(o), id));

        static XElement Config(XDocument xml) => Objects(xml, "MLConfig").Single();

        /// <summary>
        /// The MLConfig field, such as m_StatDatabaseId, holds the id of the referenced object.
        /// </summary>
        static XElement Ref(XDocument xml, string field) => Obj(xml, (string)Config(xml).Element(field));

        /// <summary>
        /// The Parent attribute holds the id of the containing object.
        /// </summary>
        static XElement Parent(XDocument xml, XElement o) => Obj(xml, (string)o.Attribute("Parent"));

        static string Name(XElement o) => (string)o.Attribute("Name");

        static string Id(XElement o) => (string)o.Attribute("Id");

        /// <summary>
        /// Both strings must parse as GUIDs; null or non-GUID text never matches, even when both
        /// strings are equal.
        /// </summary>
        static bool Same(string a, string b) => Guid.TryParse(a, out Guid x) && Guid.TryParse(b, out Guid y) && x == y;
    }
}
