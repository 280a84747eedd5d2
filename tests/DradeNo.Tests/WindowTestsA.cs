using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using DradeNo.Forms;
using Xunit;
using static DradeNo.Tests.WindowTestsA;
using Rows = System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>;

namespace DradeNo.Tests
{
    /// <summary>
    /// MainForm's jobs on the General information, Timer jobs, Policies and ULS log tabs, clicked
    /// in-process on a fresh sample farm; the dialogs they open are answered from a WinForms timer.
    /// </summary>
    public class WindowTestsA
    {
        const string Insert = "INSERT INTO [dbo].[MLSTQueue] ([Created], [SiteId], [WebAppId], [Url], [Extension], [UserLogin]) "
            + "SELECT [Created], [SiteId], [WebAppId], [Url], [Extension], [UserLogin] FROM [dbo].[MLSTQueue] WHERE [Id] = (SELECT MAX([Id]) FROM [dbo].[MLSTQueue])";

        [Fact]
        public void GeneralInformationShowsTheFarmAndRefreshes()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Xml();
                XElement stat = Ref(xml, "m_StatDatabaseId"), queue = Ref(xml, "m_QueueDatabaseId");
                var servers = Objects(xml, "SPServer").Select(Name).ToList();
                int version = Directory.GetFiles(w.Farm.PathOf("15", "MAPILab", "SQL"), "StatDatabase_*.sql").Max(f => int.Parse(f.Split('_').Last().Split('.')[0]));
                Assert.Equal(Name(stat), w.Row(CommonStrings.GnrlInfStatDbName));
                Assert.Equal(Name(queue), w.Row(CommonStrings.GnrlInfQueueDbName));
                Assert.Equal(Name(Parent(xml, Parent(xml, stat))), w.Row(CommonStrings.GnrlInfStatDbServer));
                Assert.Equal(version.ToString(), w.Row(CommonStrings.DbVersion));
                Assert.Equal(w.Count(Name(stat), "Hits").ToString(), w.Row(CommonStrings.GnrlInfStatHitsRecCount));
                Assert.Equal(string.Join(";", servers), w.Row(CommonStrings.GnrlInfServers));
                Assert.Equal(CommonStrings.LicUnregistered, w.Row(CommonStrings.GnrlInfLicStatus));
                Assert.Equal("-", w.Row(CommonStrings.GnrlInfDisabledTimer));
                long queued = w.Count(Name(queue), "MLSTQueue");
                Assert.Equal(queued.ToString(), w.Row(CommonStrings.GnrlInfQueueRecCount));

                w.Sql(Name(queue), Insert);
                w.Refresh();
                Assert.Equal((queued + 1).ToString(), w.Row(CommonStrings.GnrlInfQueueRecCount));
                var stamp = DateTime.ParseExact(w.Row(CommonStrings.GnrlInfTimestamp), "dd/MM/yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                Assert.InRange(stamp, DateTime.Now.AddMinutes(-5), DateTime.Now.AddSeconds(1));
            }
        }

        [Fact]
        public void ActiveQueriesToCsvListsTheRunningRequest()
        {
            using (var w = new MainWindow())
            {
                string path = w.Farm.PathOf("queries.csv");
                w.AnswerSave(path);
                w.Click("dbQueriesToCsv");
                var lines = File.ReadAllLines(path).Where(l => l.Length > 0).Select(l => l.Split(',')).ToList();
                int db = Array.IndexOf(lines[0], "database_name"), status = Array.IndexOf(lines[0], "status");
                Assert.Contains(lines.Skip(1), l => l[db] == Name(Ref(w.Xml(), "m_StatDatabaseId")) && l[status] == "running");
                Assert.Contains(string.Format(InterfaceStrings.SavedCsvFileMsg, path), w.Messages);
            }
        }

        [Fact]
        public void PopularQueueHitsCountsTheQueueByExtensionAndUser()
        {
            using (var w = new MainWindow())
            {
                string queue = Name(Ref(w.Xml(), "m_QueueDatabaseId"));
                w.Sql(queue, Insert);
                w.Sql(queue, Insert);
                var expected = w.Sql(queue, "SELECT [Extension], [UserLogin] FROM [dbo].[MLSTQueue]")
                    .GroupBy(r => r["Extension"] + "|" + r["UserLogin"]).Select(g => g.Count() + "|" + g.Key).OrderBy(s => s);
                w.Click("popularQueueBtn");
                var grid = Find<DataGridView>(w.Open<PopularQueueHits>(), "hitsGrid");
                w.Until(() => grid.Rows.Count > 0);
                var rows = Table(grid);
                Assert.Equal(expected, rows.Select(r => r[CommonStrings.PopHitsTblCnt] + "|" + r[CommonStrings.PopHitsTblExtension] + "|" + r[CommonStrings.PopHitsTblUser]).OrderBy(s => s));
                var counts = rows.Select(r => int.Parse(r[CommonStrings.PopHitsTblCnt])).ToList();
                Assert.Equal(counts.OrderByDescending(c => c), counts);
                Assert.Equal(3, counts[0]);
            }
        }

        [Fact]
        public void DatabasesDialogCreatesAStatisticsDatabaseWithSqlAuthentication()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Xml();
                var old = Ref(xml, "m_StatDatabaseId");
                var dialog = w.Databases(Name(Parent(xml, Parent(xml, old))), "MLStatisticsNew");
                w.Click(dialog, "createBtn");
                w.UntilDone(dialog);
                xml = w.Xml();
                var created = Ref(xml, "m_StatDatabaseId");
                Assert.Equal("MLStatisticsNew", Name(created));
                Assert.Equal("sa", (string)created.Element("m_Username"));
                Assert.DoesNotContain(xml.Root.Elements(), o => Id(o) == Id(old));
                var tables = w.Sql("MLStatisticsNew", "SELECT [TABLE_NAME] FROM INFORMATION_SCHEMA.TABLES").Select(r => r["TABLE_NAME"]).ToList();
                Assert.Contains("Hits", tables, StringComparer.OrdinalIgnoreCase);
                Assert.Contains("urls", tables, StringComparer.OrdinalIgnoreCase);
                // The additional fields of the farm become columns of the new Hits table.
                Assert.All(Config(xml).Element("m_AdditionalFields").Descendants("m_Name"), f => w.Sql("MLStatisticsNew", "SELECT COUNT([" + f.Value + "]) FROM [dbo].[Hits]"));
                Assert.Equal("MLStatisticsNew", w.Row(CommonStrings.GnrlInfStatDbName));
                Assert.Equal("0", w.Row(CommonStrings.GnrlInfStatHitsRecCount));
            }
        }

        [Fact]
        public void DatabasesDialogConnectsAStatisticsDatabaseMappingItsUnknownSites()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Xml();
                var stat = Ref(xml, "m_StatDatabaseId");
                string db = Name(stat);
                var farmSites = Objects(xml, "SPSiteData").ToList();
                var dbSites = w.Sql(db, "SELECT [siteid], [url], [webappid] FROM [dbo].[sites]");
                var unknown = dbSites.Where(d => !farmSites.Any(s => Same(Id(s), d["siteid"]))).ToList();
                var unused = farmSites.Where(s => !dbSites.Any(d => Same(Id(s), d["siteid"]))).ToList();
                var old = unknown.First();
                var target = unused.First();
                Func<string, int> hits = id => w.Sql(db, "SELECT [SiteId] FROM [dbo].[Hits]").Count(r => Same(r["SiteId"], id));
                int moved = hits(old["siteid"]) + hits(Id(target));
                Assert.NotEqual(0, moved);

                List<string> shown = null, offered = null;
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
                Assert.Equal(unknown.Select(d => d["url"]).OrderBy(u => u), shown.OrderBy(u => u));
                Assert.Equal(unused.Select(Name).OrderBy(u => u), offered.OrderBy(u => u));
                var row = w.Sql(db, "SELECT [siteid], [url], [webappid] FROM [dbo].[sites]").Single(d => d["url"] == old["url"]);
                Assert.True(Same(Id(target), row["siteid"]) && Same((string)target.Attribute("Parent"), row["webappid"]));
                Assert.Equal(moved, hits(Id(target)));
                Assert.Equal(0, hits(old["siteid"]));
                Assert.Equal(db, Name(Ref(w.Xml(), "m_StatDatabaseId")));
            }
        }

        [Fact]
        public void DatabasesDialogDetachesTheStatisticsDatabase()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Xml();
                var stat = Ref(xml, "m_StatDatabaseId");
                long hits = w.Count(Name(stat), "Hits");
                var dialog = w.Databases(Name(Parent(xml, Parent(xml, stat))), Name(stat));
                w.Click(dialog, "detachBtn");
                w.UntilDone(dialog);
                xml = w.Xml();
                Assert.Equal(Guid.Empty, Guid.Parse((string)Config(xml).Element("m_StatDatabaseId")));
                Assert.DoesNotContain(xml.Root.Elements(), o => Id(o) == Id(stat));
                Assert.Equal(hits, w.Count(Name(stat), "Hits"));
                Assert.NotEqual(Name(stat), w.Row(CommonStrings.GnrlInfStatDbName));
            }
        }

        [Fact]
        public void EncryptUsersHidesTheDataOfAllUsers()
        {
            using (var w = new MainWindow())
            {
                string db = Name(Ref(w.Xml(), "m_StatDatabaseId"));
                var users = w.Sql(db, "SELECT [Id], [Login], [FormattedLogin] FROM [dbo].[SPUsers]");
                var versions = w.Sql(db, "SELECT [Id], [Email] FROM [dbo].[SPUsersVersions]");
                Encrypt(w, null);
                var after = w.Sql(db, "SELECT [Id], [Login], [FormattedLogin] FROM [dbo].[SPUsers]");
                Assert.Equal(users.Select(u => u["Id"] + Hidden(u["Login"]) + Hidden(u["FormattedLogin"])), after.Select(u => u["Id"] + u["Login"] + u["FormattedLogin"]));
                Assert.Equal(versions.Select(v => v["Id"] + Hidden(v["Email"])), w.Sql(db, "SELECT [Id], [Email] FROM [dbo].[SPUsersVersions]").Select(v => v["Id"] + v["Email"]));
            }
        }

        [Fact]
        public void EncryptUsersHidesTheDataOfOneLogin()
        {
            using (var w = new MainWindow())
            {
                string db = Name(Ref(w.Xml(), "m_StatDatabaseId"));
                var users = w.Sql(db, "SELECT [Id], [Login], [FormattedLogin] FROM [dbo].[SPUsers]");
                string login = users.Select(u => u["Login"]).First(l => l.Contains("|"));
                login = login.Substring(login.IndexOf('|') + 1);
                Encrypt(w, login);
                Func<Dictionary<string, string>, bool> match = u => u["Login"].EndsWith(login, StringComparison.OrdinalIgnoreCase);
                Assert.Single(users, u => match(u));
                var expected = users.Select(u => u["Id"] + (match(u) ? Hidden(u["Login"]) + Hidden(u["FormattedLogin"]) : u["Login"] + u["FormattedLogin"]));
                Assert.Equal(expected, w.Sql(db, "SELECT [Id], [Login], [FormattedLogin] FROM [dbo].[SPUsers]").Select(u => u["Id"] + u["Login"] + u["FormattedLogin"]));
            }
        }

        [Fact]
        public void ActivateTimerInstancesBringsStoppedInstancesOnline()
        {
            using (var w = new MainWindow(x => Objects(x, "SPTimerServiceInstance").ToList().ForEach(i => i.SetAttributeValue("Status", "Disabled"))))
            {
                var xml = w.Xml();
                Assert.Equal(string.Join("; ", Objects(xml, "SPTimerServiceInstance").Select(i => Name(Parent(xml, i)))), w.Row(CommonStrings.GnrlInfDisabledTimer));
                w.Click("activateTimerBtn");
                Assert.All(Objects(w.Xml(), "SPTimerServiceInstance"), i => Assert.Equal("Online", (string)i.Attribute("Status") ?? "Online"));
                w.Refresh();
                Assert.Equal("-", w.Row(CommonStrings.GnrlInfDisabledTimer));
            }
        }

        [Fact]
        public void TimerJobsListTheAddOnsJobsAndRefresh()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Xml();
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
                    Assert.Equal(server.Attribute("Null") != null ? CommonStrings.Any : Name(Obj(xml, server.Value)), row[CommonStrings.JobsTblServer]);
                }
                // A change made elsewhere in the farm shows after Refresh.
                string changed = Jobs().Values.First(n => Job(xml, n) != null);
                var definition = (Microsoft.SharePoint.Administration.SPJobDefinition)Microsoft.SharePoint.Administration.SPFarm.Local.GetObject(Guid.Parse(Id(Job(xml, changed))));
                definition.IsDisabled = !definition.IsDisabled;
                definition.Update();
                w.Click("refreshJobs");
                w.Until(w.Idle);
                Assert.Equal(definition.IsDisabled ? CommonStrings.Disabled : CommonStrings.Enabled, w.Job(changed)[CommonStrings.JobsTblEnabled]);
            }
        }

        [Fact]
        public void EnableJobsEnablesTheSelectedJobs()
        {
            SwitchJobs("enableJobs", false);
        }

        [Fact]
        public void DisableJobsDisablesTheSelectedJobs()
        {
            SwitchJobs("disableJobs", true);
        }

        [Fact]
        public void RunNowRunsTheSelectedEnabledJobs()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Xml();
                string queue = Name(Ref(xml, "m_QueueDatabaseId")), stat = Name(Ref(xml, "m_StatDatabaseId"));
                string processing = Jobs().Single(j => j.Key.EndsWith("QueueProcessingJob")).Value;
                string disabled = Jobs().Values.First(n => Job(xml, n) != null && Disabled(Job(xml, n)));
                var skipped = Config(xml).Element("m_Policies").Element("disabledSiteCollections").Elements().Select(i => i.Value).ToList();
                int processed = w.Sql(queue, "SELECT [SiteId] FROM [dbo].[MLSTQueue]").Count(r => !skipped.Any(s => Same(s, r["SiteId"])));
                long hits = w.Count(stat, "Hits");
                w.Jobs(processing, disabled);
                w.Click("runNowJobs");
                w.Until(w.Idle);
                var after = w.Xml();
                Assert.Equal(Runs(xml, processing).Count + 1, Runs(after, processing).Count);
                Assert.Equal("Succeeded", Runs(after, processing).Last().Element("m_Status").Value);
                Assert.Equal(Runs(xml, disabled).Count, Runs(after, disabled).Count);
                Assert.Equal(0, w.Count(queue, "MLSTQueue"));
                Assert.Equal(hits + processed, w.Count(stat, "Hits"));
                Assert.InRange(DateTime.Parse(w.Job(processing)[CommonStrings.JobsTblLastRunTime]), DateTime.Now.AddMinutes(-5), DateTime.Now.AddSeconds(1));
            }
        }

        [Fact]
        public void HistoryShowsTheRunsOfTheSelectedJobsNewestFirst()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Xml();
                var names = Jobs().Values.Where(n => Job(xml, n) != null).ToArray();
                var expected = names.SelectMany(n => Runs(xml, n)).Select(i =>
                    DateTime.Parse(i.Element("m_StartTime").Value, null, DateTimeStyles.RoundtripKind).ToLocalTime() + " " + i.Element("m_Status").Value).OrderBy(s => s);
                w.Jobs(names);
                w.Click("showHistoryJobs");
                var grid = w.Open<JobHistoryForm>().HistroryGrid;
                w.Until(() => w.Idle() && grid.Rows.Count > 0);
                Assert.Equal(expected, Table(grid).Select(r => DateTime.Parse(r[CommonStrings.JobsTblStartTime]) + " " + r[CommonStrings.JobsTblStatus]).OrderBy(s => s));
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
                var before = Job(w.Xml(), name);
                w.Jobs(name);
                w.AnswerMessage("Yes");
                w.Click("recreateJob");
                w.Until(w.Idle);
                var after = Job(w.Xml(), name);
                Assert.NotEqual(Id(before), Id(after));
                Assert.Equal(Name(before), Name(after));
                // The job's own settings (its public fields), its schedule and its state are kept.
                foreach (var setting in before.Elements().Where(e => !e.Name.LocalName.StartsWith("m_") || e.Name == "m_Schedule" || e.Name == "m_IsDisabled"))
                {
                    Assert.Equal(setting.ToString(), after.Element(setting.Name).ToString());
                }
                Assert.NotNull(w.Job(name));
            }
        }

        [Fact]
        public void ChangeServerBindsTheSelectedJobToTheChosenServer()
        {
            using (var w = new MainWindow())
            {
                var xml = w.Xml();
                string name = Jobs().Values.First(n => Job(xml, n) != null && Job(xml, n).Element("m_Server").Attribute("Null") != null);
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
                Assert.Equal(Id(server), (string)Job(w.Xml(), name).Element("m_Server"));
                Assert.Equal(Name(server), w.Job(name)[CommonStrings.JobsTblServer]);
            }
        }

        [Fact]
        public void LastRunLogsToZipSavesTheLogsOfTheLastRun()
        {
            string name = Jobs().Single(j => j.Key.EndsWith("QueueProcessingJob")).Value;
            // The last run spans the times of the second and third log files.
            var times = LogTimes(Farm.Root, "stubs", "farm").Values.OrderBy(t => t).ToList();
            DateTime from = times[1].AddMinutes(-5), to = times[2].AddMinutes(5);
            using (var w = new MainWindow(x => Job(x, name).Element("m_HistoryEntries").Add(new XElement("Item",
                new XElement("m_StartTime", from.ToUniversalTime().ToString("o")), new XElement("m_EndTime", to.ToUniversalTime().ToString("o")),
                new XElement("m_ServerName", "localhost"), new XElement("m_WebApplicationName"), new XElement("m_Status", "Succeeded"),
                new XElement("m_ErrorMessage", new XAttribute("Null", "true"))))))
            {
                var expected = LogTimes(w.Farm.Home).Where(l => l.Value >= from && l.Value <= to).Select(l => l.Key).OrderBy(f => f).ToList();
                Assert.NotEmpty(expected);
                string zip = w.Farm.PathOf("logs.zip");
                w.Jobs(name);
                w.AnswerSave(zip);
                w.Click("button1");
                w.Until(() => w.Idle() && File.Exists(zip));
                using (var archive = Ionic.Zip.ZipFile.Read(zip))
                {
                    Assert.Equal(expected, archive.Entries.Select(e => Path.GetFileName(e.FileName)).OrderBy(f => f));
                    Assert.All(archive.Entries, e => Assert.Equal(new FileInfo(w.Farm.PathOf("Logs", Path.GetFileName(e.FileName))).Length, e.UncompressedSize));
                }
            }
        }

        [Fact]
        public void PoliciesTabShowsThePoliciesAndFiltersOfTheFarm()
        {
            using (var w = new MainWindow())
            {
                w.Tab(2);
                var config = Config(w.Xml());
                var policies = config.Element("m_Policies");
                Assert.Equal(policies.Element("disabledReports").Elements().Select(i => i.Value), w.Get<ListBox>("disabledReports").Items.Cast<string>());
                var names = Additional().Descendants("MLSecurity").ToDictionary(s => (string)s.Attribute("type"), s => (string)s.Attribute("name"));
                var expected = policies.Descendants("reportSecurityDataTypeCollection").Descendants("Item").Select(i =>
                    (names.TryGetValue(i.Element("m_Command").Value, out string n) ? n : i.Element("m_DisplayName").Value) + "=" + (bool)i.Element("m_Value"));
                var types = w.Get<CheckedListBox>("dataTypesPermissions");
                Assert.Equal(expected, Enumerable.Range(0, types.Items.Count).Select(i => types.Items[i] + "=" + types.GetItemChecked(i)));
                var others = Table(w.Get<DataGridView>("othersPermissionsDataGridView"));
                foreach (var policy in policies.Elements().Where(p => p.Name != "disabledReports" && p.Name != "reportSecurityDataTypeCollection"))
                {
                    string value = policy.HasElements ? string.Join("; ", policy.Elements().Select(i => i.Value)) : policy.Value;
                    Assert.Contains(others, r => r[CommonStrings.PoliciesTblName] == policy.Name.LocalName && string.Equals(r[CommonStrings.PoliciesTblValue], value, StringComparison.OrdinalIgnoreCase));
                }
                var fields = new[] { "FieldId", "Relop", "Expression", "IgnoreForEvents" };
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
                w.Tab(3);
                var times = LogTimes(w.Farm.Home).Values.OrderBy(t => t).ToList();
                DateTime from = times[0].AddMinutes(30), to = times.Last().AddMinutes(30);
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
                    int rank = (int)Enum.Parse(typeof(MLULSLogsInfo.MsgLevel), level);
                    var expected = entries.Where(e => rank == (int)MLULSLogsInfo.MsgLevel.All || (int)Enum.Parse(typeof(MLULSLogsInfo.MsgLevel), e.Level) >= rank)
                        .Select(e => e.Time + " " + e.Event + " " + e.Level).OrderBy(s => s).ToList();
                    levels.SelectedItem = level;
                    w.Click("GetLogBtn");
                    w.Until(() => w.Idle() && w.Get<Button>("GetLogBtn").Enabled);
                    var rows = Table(w.Get<DataGridView>("ulsLogDataGridView"));
                    Assert.Equal(expected, rows.Select(r => DateTime.Parse(r[CommonStrings.UlsTblTime]) + " " + r[CommonStrings.UlsTblEventId] + " " + r[CommonStrings.UlsTblLevel]).OrderBy(s => s));
                    counts.Add(rows.Count);
                }
                Assert.Equal(counts.OrderByDescending(c => c), counts);
                Assert.True(counts.First() > counts.Last());
            }
        }

        /// <summary>Enables or disables the deployed jobs that are in the other state.</summary>
        static void SwitchJobs(string button, bool disable)
        {
            using (var w = new MainWindow())
            {
                var xml = w.Xml();
                var names = Jobs().Values.Where(n => Job(xml, n) != null && Disabled(Job(xml, n)) != disable).ToArray();
                Assert.NotEmpty(names);
                w.Jobs(names);
                w.Click(button);
                w.Until(w.Idle);
                Assert.All(names, n => Assert.Equal(disable, Disabled(Job(w.Xml(), n))));
                Assert.All(names, n => Assert.Equal(disable ? CommonStrings.Disabled : CommonStrings.Enabled, w.Job(n)[CommonStrings.JobsTblEnabled]));
            }
        }

        static void Encrypt(MainWindow w, string login)
        {
            w.Click("encryptBtn");
            var form = w.Open<Encryption>();
            Find<RadioButton>(form, login == null ? "allUsersRb" : "singleUserRb").Checked = true;
            Find<TextBox>(form, "loginTxt").Text = login ?? string.Empty;
            w.AnswerMessage("Yes");
            w.Click(form, "encryptBtn");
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
                return "[Hidden: " + string.Concat(md5.ComputeHash(Encoding.Default.GetBytes(value)).Take(4).Select(b => b.ToString("X2"))) + "]";
            }
        }

        /// <summary>Each ULS log file of a farm folder with the time in its name (SERVER-yyyyMMdd-HHmm).</summary>
        static Dictionary<string, DateTime> LogTimes(params string[] farm)
        {
            return Directory.GetFiles(Path.Combine(Path.Combine(farm), "Logs"), "*.log").ToDictionary(Path.GetFileName,
                f => DateTime.ParseExact(string.Concat(Path.GetFileNameWithoutExtension(f).Split('-').Reverse().Take(2).Reverse()), "yyyyMMddHHmm", null));
        }

        static XDocument Additional() => XDocument.Load(Path.Combine(Farm.Root, "src", "DradeNo", "Additional.xml"));

        /// <summary>The add-on's jobs of Additional.xml: class name, display name.</summary>
        static Dictionary<string, string> Jobs() => Additional().Descendants("MLJob").ToDictionary(j => (string)j.Attribute("type"), j => (string)j.Attribute("name"));

        static XElement Job(XDocument xml, string name)
        {
            string type = Jobs().Single(j => j.Value == name).Key + ",";
            return xml.Root.Elements().SingleOrDefault(o => ((string)o.Attribute("Type")).StartsWith(type));
        }

        static List<XElement> Runs(XDocument xml, string job) => Job(xml, job).Elements("m_HistoryEntries").Elements().ToList();

        static bool Disabled(XElement job) => (bool)job.Element("m_IsDisabled");

        static IEnumerable<XElement> Objects(XDocument xml, string type) => xml.Root.Elements().Where(o => ((string)o.Attribute("Type")).Split(',')[0].EndsWith("." + type));

        static XElement Obj(XDocument xml, string id) => xml.Root.Elements().Single(o => Same(Id(o), id));

        static XElement Config(XDocument xml) => Objects(xml, "MLConfig").Single();

        static XElement Ref(XDocument xml, string field) => Obj(xml, (string)Config(xml).Element(field));

        static XElement Parent(XDocument xml, XElement o) => Obj(xml, (string)o.Attribute("Parent"));

        static string Name(XElement o) => (string)o.Attribute("Name");

        static string Id(XElement o) => (string)o.Attribute("Id");

        static bool Same(string a, string b) => Guid.TryParse(a, out Guid x) && Guid.TryParse(b, out Guid y) && x == y;

        internal static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        internal static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        internal static Rows Table(DataGridView grid)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(r => grid.Columns.Cast<DataGridViewColumn>().ToDictionary(c => c.Name, c => Convert.ToString(r.Cells[c.Index].Value))).ToList();
        }
    }

    /// <summary>MainForm on a fresh farm; a WinForms timer answers the dialogs a test expects and records and closes other message boxes.</summary>
    internal sealed class MainWindow : IDisposable
    {
        const string LoopError = "Error in the message loop: ";
        public readonly Farm Farm = new Farm();
        public readonly MainForm Form;
        public readonly List<string> Messages = new List<string>();
        readonly List<(Func<Form, bool> Match, Action<Form> Act)> answers = new List<(Func<Form, bool>, Action<Form>)>();
        readonly HashSet<Form> answered = new HashSet<Form>();
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        readonly SynchronizationContext context = SynchronizationContext.Current;

        public MainWindow(Action<XDocument> prepare = null)
        {
            if (prepare != null)
            {
                var xml = Xml();
                prepare(xml);
                xml.Save(Farm.PathOf("farm.xml"));
            }
            // The workers report to the window's thread, as under Application.Run.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Application.ThreadException += OnError;
            Environment.SetEnvironmentVariable("SP_FARM_HOME", Farm.Home);
            // The program runs one farm a process: forget the configuration a previous test's farm left.
            typeof(MLStatisticsInfo).GetField("localConfig", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            timer.Tick += Tick;
            timer.Start();
            Form = new MainForm();
            Form.Show();
            Until(() => Idle() && Row(CommonStrings.GnrlInfDisabledTimer) != null);
        }

        public XDocument Xml() => XDocument.Load(Farm.PathOf("farm.xml"));

        public T Get<T>(string name) where T : Control => Find<T>(Form, name);

        public void Click(string button) => Click(Form, button);

        public void Click(Control parent, string button) => Find<Button>(parent, button).PerformClick();

        public void Tab(int index)
        {
            Get<TabControl>("mainTab").SelectedIndex = index;
            Until(Idle);
        }

        /// <summary>The value of a General information row; null while the row is not there.</summary>
        public string Row(string attribute) => Table(Get<DataGridView>("overallGridView")).Where(r => r["Attribute"] == attribute).Select(r => r["Value"]).FirstOrDefault();

        public void Refresh()
        {
            Click("refreshOverall");
            Until(() => Idle() && Row(CommonStrings.GnrlInfDisabledTimer) != null);
        }

        /// <summary>Selects the rows of the named jobs (if any) on the Timer jobs tab; returns the grid's rows.</summary>
        public Rows Jobs(params string[] names)
        {
            Tab(1);
            var grid = Get<DataGridView>("jobsDtGrdVw");
            if (names.Length > 0)
            {
                grid.ClearSelection();
                grid.Rows.Cast<DataGridViewRow>().ToList().ForEach(r => r.Selected = names.Contains(Convert.ToString(r.Cells[CommonStrings.JobsTblJobName].Value)));
            }
            return Table(grid);
        }

        public Dictionary<string, string> Job(string name) => Jobs().SingleOrDefault(r => r[CommonStrings.JobsTblJobName] == name);

        /// <summary>Opens the Databases dialog with the statistics database's fields filled, SQL authentication.</summary>
        public StatQueueDatabases Databases(string server, string database)
        {
            Click("databasesBtn");
            var dialog = Open<StatQueueDatabases>();
            Find<RadioButton>(dialog, "statDBRadioBtn").Checked = Find<RadioButton>(dialog, "sqlAuthRadioBtn").Checked = true;
            var fields = new[] { "serverNameStatDB", server, "dbNameStatDB", database, "loginTxt", "sa", "passwordTxt", "sa" };
            for (int i = 0; i < fields.Length; i += 2)
            {
                Find<TextBox>(dialog, fields[i]).Text = fields[i + 1];
            }
            return dialog;
        }

        public void UntilDone(StatQueueDatabases dialog)
        {
            var status = Find<StatusStrip>(dialog, "statusStrip1").Items["toolStripStatusLabel1"];
            Until(() => status.Text == "Completed" && Find<Button>(dialog, "createBtn").Enabled);
            Until(() => Idle() && Row(CommonStrings.GnrlInfDisabledTimer) != null);
            Assert.DoesNotContain(Messages, m => m.StartsWith("Error"));
        }

        public T Open<T>() where T : Form
        {
            Until(() => Application.OpenForms.OfType<T>().Any(f => f.Visible));
            return Application.OpenForms.OfType<T>().Last();
        }

        public void Answer<T>(Action<T> act) where T : Form => answers.Add((f => f is T, f => act((T)f)));

        public void AnswerMessage(string button) => answers.Add((f => f.GetType().Name == "MessageBoxForm", f => All(f).OfType<Button>().First(b => b.Text == button).PerformClick()));

        /// <summary>Answers the next save dialog (Mono's file dialog form) with the path.</summary>
        public void AnswerSave(string path)
        {
            answers.Add((f => f.GetType().Name == "DialogForm", f =>
            {
                All(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
                All(f).OfType<Button>().First(b => b.Text == "Save").PerformClick();
            }));
        }

        /// <summary>True when no tab of MainForm is loading (its is_*Loading flags).</summary>
        public bool Idle()
        {
            return typeof(MainForm).GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(f => f.Name.StartsWith("is_") && f.FieldType == typeof(bool)).All(f => !(bool)f.GetValue(Form));
        }

        public void Until(Func<bool> condition)
        {
            Assert.True(Pump(condition, 90), "Timed out. Messages shown: " + string.Join(" || ", Messages));
            Assert.DoesNotContain(Messages, m => m.StartsWith(LoopError));
        }

        static bool Pump(Func<bool> condition, int seconds)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(20))
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Application.DoEvents();
            }
            return true;
        }

        public Rows Sql(string database, string sql)
        {
            using (var connection = new SqlConnection(Farm.ConnectionString(database)))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    var rows = new Rows();
                    while (reader.Read())
                    {
                        rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => reader.IsDBNull(i) ? string.Empty : Convert.ToString(reader[i])));
                    }
                    return rows;
                }
            }
        }

        public long Count(string database, string table) => long.Parse(Sql(database, "SELECT COUNT(*) AS [n] FROM [dbo].[" + table + "]")[0]["n"]);

        void OnError(object sender, ThreadExceptionEventArgs e) => Messages.Add(LoopError + e.Exception);

        void Tick(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !answered.Contains(f)).ToList())
            {
                bool message = form.GetType().Name == "MessageBoxForm";
                if (message)
                {
                    Messages.Add(Convert.ToString(form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) ?? form.Text));
                }
                int index = answers.FindIndex(a => a.Match(form));
                if (index < 0 && !message)
                {
                    continue;
                }
                Action<Form> act = index >= 0 ? answers[index].Act : f => All(f).OfType<Button>().First().PerformClick();
                if (index >= 0)
                {
                    answers.RemoveAt(index);
                }
                answered.Add(form);
                // Acted on from the message loop, not here: the act may open a modal dialog of its own.
                form.BeginInvoke(new Action(() => act(form)));
            }
        }

        public void Dispose()
        {
            try
            {
                Pump(Idle, 30);
                timer.Stop();
                Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList().ForEach(f => f.Close());
                Form.Close();
                Form.Dispose();
                Application.DoEvents();
            }
            finally
            {
                Application.ThreadException -= OnError;
                SynchronizationContext.SetSynchronizationContext(context);
                Farm.Dispose();
            }
        }
    }
}
