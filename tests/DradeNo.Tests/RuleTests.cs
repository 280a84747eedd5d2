/*
 * Calls the program's classes directly in this process against a fresh Farm per test, covering the
 * encryption of personal columns, the text and CSV helpers, job title shortening, rebuilding and
 * server binding of jobs, and installation checks of assemblies and web.config nodes. Database
 * tests snapshot every table in Personal before and after a call. AssertHidden then derives the
 * expected result by applying Hide to the personal columns of the rows a predicate selects. Job
 * tests read farm.xml back through JobElement, which turns a job's title into its class name with
 * the program's own job list. Open sets SP_FARM_HOME in this process, so each test opens its farm
 * before it calls the program's classes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using HarePoint.Analytics.Utility.Commands;
using Microsoft.SharePoint.Administration;
using Xunit;
using static DradeNo.Tests.Farm;
using Snap = System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>>;

namespace DradeNo.Tests
{
    /// <summary>The rules the jobs rest on, through the program's own classes in this process.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Expected multi-line text is built with the platform newline, one after every line.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        /// <summary>
        /// The four columns that every report table shares.
        /// </summary>
        static readonly string[] ReportColumns = { "CanonicalName", "ADAccountName", "SPUserName", "SPAccountName" };

        // The personal columns of each table that the encryption hides; Hits has none (left alone).
        static readonly Dictionary<string, string[]> Personal = new Dictionary<string, string[]>
        {
            { "SPUsers", new[] { "Login", "FormattedLogin" } }, { "SPUsersVersions", new[] { "Name", "Email", "Notes", "Title" } },
            { "SPUsersProfiles", new[] { "Login", "Name" } }, { "SPUsersProfileVersions", new[] { "Login" } }, { "Identities", new[] { "UserName" } },
            { "ADUsersVersions", new[] { "Mail", "SAMAccountName", "StateProvince", "StreetAddress", "Title", "UserPrincipalName", "WWWHomePage" } },
            { "ADObjectsVersions", new[] { "DistinguishedName", "Name", "DisplayName", "CanonicalName", "CommonName", "Description" } },
            { "ReportVisitsWeb", ReportColumns }, { "ReportVisitsSite", ReportColumns }, { "ReportSearches", ReportColumns }, { "ReportPageviews", ReportColumns },
            { "ReportMonthlyTopContent", ReportColumns }, { "ReportListItemsUsage", ReportColumns }, { "ReportDocumentsUsage", ReportColumns },
            { "ReportMonthlyTrafficSources", ReportColumns }, { "Hits", new string[0] },
        };

        [Fact]
        public void EncryptionHidesEveryPersonalValueOnceAndLeavesTokensAndAnonymousAlone()
        {
            using (var farm = Open())
            {
                using (var connection = new SqlConnection(farm.ConnectionString("MLStatistics")))
                {
                    connection.Open();
                    // A value containing "Hidden" is one that Hide keeps as it is, so this row
                    // checks that such a value is left untouched.
                    new SqlCommand("UPDATE [dbo].[SPUsersVersions] SET [Notes] = N'Hidden from the directory' WHERE [Id] = 3", connection).ExecuteNonQuery();
                    // A second user's traffic in the month, site and web of Bob's.
                    new SqlCommand("INSERT INTO [dbo].[ReportMonthlyTrafficSources] ([Month], [SiteGuid], [WebGuid], [SPUserVersionId], [Visits], [CanonicalName], [ADAccountName], [SPUserName], [SPAccountName]) "
                        + "VALUES ('2024-05-01', '940d8159-5e2f-4bad-a172-fecb6e792268', '1b6f0e2d-3c4a-4e8b-9f7d-5a2c8e1b0d49', 3, 1, N'example.com/Staff/Carol White', N'carol', N'Carol White', N'i:0#.w|example\\carol')", connection).ExecuteNonQuery();
                }
                // Taken after the extra rows are in place, so they are part of the expected
                // result.
                var before = Snapshot(farm);
                // ADObjectsVersions rows count as users when their Id is also an ADUsersVersions
                // Id; only those rows are expected to be hidden.
                var adUsers = new HashSet<string>(before["ADUsersVersions"].Select(r => r["Id"]));

                // A static call with no farm argument; it reaches this farm through the
                // SP_FARM_HOME that Open set.
                MLEncryption.EncryptUserInfo();
                var after = Snapshot(farm);
                // Directory objects that are not user versions (groups) keep their names; NULLs become the token of "".
                AssertHidden(before, after, (table, row) => table != "ADObjectsVersions" || adUsers.Contains(row["Id"]));

                // A second run hashes no token again.
                MLEncryption.EncryptUserInfo();
                // A predicate that selects nothing expects the tables to be exactly as they were
                // after the first run.
                AssertHidden(after, Snapshot(farm), (table, row) => false);
            }
        }

        [Fact]
        public void EncryptSingleUserHidesOnlyTheRowsOfThatLogin()
        {
            using (var farm = Open())
            {
                using (var connection = new SqlConnection(farm.ConnectionString("MLStatistics")))
                {
                    connection.Open();
                    // Another user whose login ends with the same text.
                    new SqlCommand("INSERT INTO [dbo].[SPUsers] ([Id], [Login], [FormattedLogin]) VALUES (5, N'i:0#.w|subexample\\bob', N'SUBEXAMPLE\\bob')", connection).ExecuteNonQuery();
                    // Gives a report row an account name that ends in the same text as the target
                    // login, so suffix matching must stop at the "|" to leave it alone.
                    new SqlCommand("UPDATE [dbo].[ReportSearches] SET [SPAccountName] = N'i:0#.w|subexample\\bob' WHERE [ADAccountName] = N'carol'", connection).ExecuteNonQuery();
                }
                var before = Snapshot(farm);
                // A login of 66 characters is rejected while one of 65 is accepted, so the length
                // limit lies between the two; the 65-character login matches no one, and nothing
                // may change.
                Assert.Throws<ArgumentException>(() => MLEncryption.EncryptSingleUser(new string('x', 66)));
                MLEncryption.EncryptSingleUser(new string('x', 65));
                AssertHidden(before, Snapshot(farm), (table, row) => false);

                const string login = "example\\bob";
                // The login as given, or after the "|" of its claims form.
                Func<string, bool> ends = v => v != null && (v.Equals(login, StringComparison.OrdinalIgnoreCase) || v.EndsWith("|" + login, StringComparison.OrdinalIgnoreCase));
                // The lookalike login ends in "|subexample\bob", not "|example\bob", so it is left
                // out of this set.
                var users = new HashSet<string>(before["SPUsers"].Where(r => ends(r["Login"])).Select(r => r["Id"]));
                // The user's directory versions are reached through the ADUserVersion of its
                // versions; NULL links are null in a snapshot and are dropped.
                var adIds = new HashSet<string>(before["SPUsersVersions"].Where(r => users.Contains(r["UserId"])).Select(r => r["ADUserVersion"]).Where(v => v != null));
                // Exactly one matching user and at least one linked directory version, so every
                // branch of the predicate below is exercised.
                Assert.Single(users);
                Assert.NotEmpty(adIds);

                // Expected hidden: SPUsers by Id, SPUsersVersions by UserId, AD tables by the
                // linked Ids, Identities by UserName, profile tables by Login, report tables by
                // SPAccountName, and never Hits.
                MLEncryption.EncryptSingleUser(login);
                // AD versions are found through the user's SharePoint versions, reports through SPAccountName.
                AssertHidden(before, Snapshot(farm), (t, row) => t == "SPUsers" ? users.Contains(row["Id"])
                    : t == "SPUsersVersions" ? users.Contains(row["UserId"]) : t.StartsWith("AD") ? adIds.Contains(row["Id"])
                    : t != "Hits" && ends(row[t == "Identities" ? "UserName" : t.StartsWith("SPUsersProfile") ? "Login" : "SPAccountName"]));
            }
        }

        [Fact]
        public void TablesBecomeAlignedTextAndUnquotedCsv()
        {
            var table = new DataTable();
            table.Columns.Add("Id");
            table.Columns.Add("Name");
            // Each cell is padded to its column's width plus one space and then followed by "|";
            // for an empty table the widths 3 and 5 give a rule of 4 + 6 = 10 underscores.
            Assert.Equal(Lines("__________", "Id |Name |", "___|_____|", "___|_____|"), Helper.DataTableToFormattedString(table));
            // A table with no rows has no CSV at all, not even a header.
            Assert.Null(Helper.GetCSVFromDataTable(table));

            table.Rows.Add("7", "Smith, Jane");
            // A DBNull cell prints as blanks in the table and as an empty field in the CSV.
            table.Rows.Add("1234", DBNull.Value);
            // Each column is as wide as its header or its widest value, whichever is longer.
            Assert.Equal(Lines(new string('_', 19), "Id   |Name        |", "_____|____________|", "7    |Smith, Jane |", "1234 |            |", "_____|____________|"),
                Helper.DataTableToFormattedString(table));
            // Values are neither quoted nor escaped; every field, the last too, ends with the separator.
            Assert.Equal(Lines("Id,Name,", "7,Smith, Jane,", "1234,,"), Helper.GetCSVFromDataTable(table));

            // Without the new-row placeholder an empty grid yields null; once the placeholder
            // exists, the header is returned but the placeholder itself adds no line.
            using (var grid = new DataGridView { AllowUserToAddRows = false })
            {
                grid.Columns.Add("Id", "Number");
                grid.Columns.Add("Text", "Text");
                Assert.Null(Helper.GetCSVFromDataGridView(grid));
                grid.AllowUserToAddRows = true;
                // The header is made from the column names ("Id"), not from the header texts
                // ("Number").
                Assert.Equal(Lines("Id,Text,"), Helper.GetCSVFromDataGridView(grid).ToString());
                grid.Rows.Add("7", null);
                grid.Rows.Add("a,b", "c");
                // A null cell becomes an empty field, and "a,b" is written unquoted, so that line
                // seems to have three fields.
                Assert.Equal(Lines("Id,Text,", "7,,", "a,b,c,"), Helper.GetCSVFromDataGridView(grid).ToString());
            }
        }

        [Fact]
        public void ShortJobTitleDropsTheProductNameAndWhatFollowsUpToALetter()
        {
            // The method is private and static, so it is reached through reflection.
            var shorten = typeof(MLJobsInfo).GetMethod("GetShortJobTitle", BindingFlags.NonPublic | BindingFlags.Static);
            Func<string, string> shortTitle = t => (string)shorten.Invoke(null, new object[] { t });
            // The title the program gives its own job: product name, " - ", the job's name.
            string own = (string)typeof(MLCopyAppBinContentJobDefinition).GetField("title", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
            // The product name is everything before the first " - " of the program's own job
            // title.
            string product = own.Substring(0, own.IndexOf(" - ", StringComparison.Ordinal));

            // Dropping the product and the three characters of " - " leaves the job's own name.
            Assert.Equal(own.Substring(product.Length + 3), shortTitle(own));
            // Digits, the colon and spaces after the dash are skipped up to the first letter.
            Assert.Equal("Queue processing", shortTitle(product + " - 2: Queue processing"));
            // Text before the product, a repeated product name and " -- " are all dropped.
            Assert.Equal("Clear", shortTitle("Old " + product + product + " -- Clear"));
            // An underscore is kept as the start of the short title.
            Assert.Equal("_Queue", shortTitle(product + " - _Queue"));
            // Matching is case-sensitive: the product name in lower case is not recognised.
            Assert.Equal(product.ToLowerInvariant() + " - X", shortTitle(product.ToLowerInvariant() + " - X")); // no match: unchanged
        }

        [Fact]
        public void RecreateJobRebuildsExistingJobsCreatesMissingOnesAndRedeploysTheExportScheduler()
        {
            using (var farm = Open())
            {
                // Titles are looked up by class name, so the test follows the program's titles
                // wherever they change.
                string clear = Title("MLClearStatisticsJob"), queue = Title("MLQueueProcessingJob");
                string crawler = Title("MLSitesCrawlerJob"), export = Title("MLExportSchedulerJob");
                var job = MLJobsInfo.GetJobDefByTitle(clear);
                job.IsDisabled = true;
                // A disabled job with a daily 5:30 schedule has non-default settings that the
                // rebuild must carry over.
                job.Schedule = new SPDailySchedule { BeginHour = 5, BeginMinute = 30 };
                job.Update();

                foreach (var title in new[] { clear, queue })
                {
                    var old = JobElement(farm, title);
                    MLJobsInfo.RecreateJob(title, true);
                    var made = JobElement(farm, title);
                    // The rebuilt job gets a new Id but keeps every persisted value except its
                    // history and last run time.
                    Assert.NotEqual((string)old.Attribute("Id"), (string)made.Attribute("Id"));
                    Assert.Equal(Settings(old), Settings(made));
                }

                // A missing job is created only from its exact display name.
                Assert.Contains(crawler, MLJobsInfo.GetNotDeployedMLJobs());
                // An upper-case title matches no known job, so nothing is created.
                MLJobsInfo.RecreateJob(crawler.ToUpperInvariant(), true);
                Assert.Contains(crawler, MLJobsInfo.GetNotDeployedMLJobs());
                MLJobsInfo.RecreateJob(crawler, true);
                Assert.DoesNotContain(crawler, MLJobsInfo.GetNotDeployedMLJobs());
                // A freshly created job is bound to no server.
                Assert.Equal("true", (string)JobElement(farm, crawler).Element("m_Server").Attribute("Null"));

                // The export scheduler is retracted and deployed afresh: a new job without the old one's settings.
                var oldExport = JobElement(farm, export);
                // The copied farm starts with the export scheduler disabled; after the rebuild it
                // is enabled, which shows its old settings were not kept.
                Assert.Equal("true", (string)oldExport.Element("m_IsDisabled"));
                MLJobsInfo.RecreateJob(export, true);
                var newExport = JobElement(farm, export);
                Assert.NotEqual((string)oldExport.Attribute("Id"), (string)newExport.Attribute("Id"));
                Assert.Equal("false", (string)newExport.Element("m_IsDisabled"));
            }
        }

        [Fact]
        public void SetServerForJobBindsTheJobToAServerOrToAny()
        {
            using (var farm = Open())
            {
                string clear = Title("MLClearStatisticsJob"), queue = Title("MLQueueProcessingJob");
                // The first server whose role is not "Invalid".
                var server = Objects(farm.Xml(), "SPServer").First(s => (string)s.Element("m_Role") != "Invalid");
                var job = MLJobsInfo.GetJobDefByTitle(clear);
                // The job starts out unbound, with m_Server marked Null.
                Assert.Equal("true", (string)JobElement(farm, clear).Element("m_Server").Attribute("Null"));

                MLJobsInfo.SetServerForJob(job, (string)server.Attribute("Name"));
                // Binding stores the server's Id in m_Server.
                Assert.Equal((string)server.Attribute("Id"), (string)JobElement(farm, clear).Element("m_Server"));

                // With the third argument true, the job is unbound even when the server name is
                // known.
                MLJobsInfo.SetServerForJob(job, (string)server.Attribute("Name"), true);
                Assert.Equal("true", (string)JobElement(farm, clear).Element("m_Server").Attribute("Null"));

                // A name the farm does not know binds the job to any server too.
                Assert.Null(JobElement(farm, queue).Element("m_Server").Attribute("Null"));
                MLJobsInfo.SetServerForJob(MLJobsInfo.GetJobDefByTitle(queue), "no-such-server");
                Assert.Equal("true", (string)JobElement(farm, queue).Element("m_Server").Attribute("Null"));
            }
        }

        [Fact]
        public void InstallationRowsFailWhereTheFarmLacksAnAssemblyOrAWebConfigNode()
        {
            using (var farm = Open())
            {
                var assemblies = MLInstallationChecker.MLAssembliesMapilab();
                AssertSummary(assemblies, true);
                // The GAC lies inside the farm copy, so deleting from it does not touch the
                // machine.
                string gac = farm.PathOf("Windows", "Microsoft.NET", "assembly", "GAC_MSIL");
                string gone = MLInstallationVars.mlAssembliesPath2013[0];
                // Entries use backslashes, which are turned into "/" for the path under Mono.
                File.Delete(Path.Combine(gac, gone.Replace('\\', '/')));
                assemblies = MLInstallationChecker.MLAssembliesMapilab();
                AssertSummary(assemblies, false);
                // Detail rows follow the order of the assembly list, and only the deleted assembly
                // fails.
                Assert.Equal(MLInstallationVars.mlAssembliesPath2013.Select(a => a == gone ? CommonStrings.InstallFail : CommonStrings.InstallPass),
                    Details(assemblies).Select(r => (string)r[CommonStrings.InstallTblStatus]));

                // Every web.config gets the nodes first, so any later failure comes from the
                // single removal.
                var configs = MLWebConfigManual.GetWebConfigsModsInfo().Rows.Cast<DataRow>().Select(r => (string)r["Path"]).ToList();
                configs.ForEach(MLWebConfigManual.ApplyToWebConfig);
                var webConfigs = MLInstallationChecker.MLWebConfigs();
                AssertSummary(webConfigs, true);

                string node = MLInstallationVars.webConfigModifications2013.First(x => x.Contains("mimeMap"));
                // The mimeMap node is removed from the first configuration only.
                RemoveNode(configs[0], node);
                webConfigs = MLInstallationChecker.MLWebConfigs();
                AssertSummary(webConfigs, false);
                var failed = Details(webConfigs).Where(r => (string)r[CommonStrings.InstallTblStatus] == CommonStrings.InstallFail).ToList();
                Assert.Single(failed);
                Assert.Equal(node, failed[0][CommonStrings.InstallTblSub]);
                // The failing row names the removed XPath and the web application of the first row
                // of the configuration info, which lines up with configs[0].
                Assert.Equal(MLWebConfigManual.GetWebConfigsModsInfo().Rows[0]["WebApp"], failed[0][CommonStrings.InstallTblWebApp]);
            }
        }

        [Fact]
        public void ManualWebConfigApplyAddsEachNodeOnceRemoveTakesThemAwayAndCheckWantsThemAll()
        {
            using (var farm = Open())
            {
                var info = MLWebConfigManual.GetWebConfigsModsInfo();
                var paths = info.Rows.Cast<DataRow>().Select(r => (string)r["Path"]).ToList();
                // The info lists exactly the web.config files under wwwroot, compared without
                // regard to order.
                Assert.Equal(Directory.GetFiles(farm.PathOf("wwwroot"), "web.config", SearchOption.AllDirectories).OrderBy(p => p), paths.OrderBy(p => p));
                // In the fresh copy, no configuration has the nodes yet.
                Assert.All(info.Rows.Cast<DataRow>(), r => Assert.Equal("False", r["Status"]));

                string path = paths[0], original = File.ReadAllText(path);
                var kept = Signatures(path);
                MLWebConfigManual.ApplyToWebConfig(path);
                AssertNodes(path, 1);
                // Every element that was there before is still present after the apply.
                Assert.Subset(Signatures(path), kept);
                Assert.Equal(new[] { "True" }.Concat(paths.Skip(1).Select(p => "False")), Statuses());
                var backups = Directory.GetFiles(Path.GetDirectoryName(path), "web.config.har_backup-*");
                // The apply leaves exactly one backup, holding the file as it was before.
                Assert.Equal(original, File.ReadAllText(Assert.Single(backups)));

                // The check wants every node: one missing makes it False; applying again restores it without duplicates.
                RemoveNode(path, MLInstallationVars.webConfigModifications2013[0]);
                Assert.Equal("False", Statuses()[0]);
                // Waits more than a second, so the next write does not fall in the same second as
                // the previous one.
                Thread.Sleep(1100);
                MLWebConfigManual.ApplyToWebConfig(path);
                AssertNodes(path, 1);
                Assert.Equal("True", Statuses()[0]);

                Thread.Sleep(1100);
                MLWebConfigManual.RemoveFromWebConfig(path);
                // After the removal, each modification's XPath matches nothing.
                AssertNodes(path, 0);
                Assert.Subset(Signatures(path), kept);
                Assert.Equal("False", Statuses()[0]);
            }
        }

        /// <summary>
        /// Reads the info again on each call, so the statuses are current.
        /// </summary>
        static List<string> Statuses() => MLWebConfigManual.GetWebConfigsModsInfo().Rows.Cast<DataRow>().Select(r => (string)r["Status"]).ToList();

        static void RemoveNode(string path, string xpath)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            // Only the first match is removed; an XPath that matches nothing makes the next line
            // throw NullReferenceException.
            var node = doc.SelectSingleNode(xpath);
            node.ParentNode.RemoveChild(node);
            doc.Save(path);
        }

        static void AssertNodes(string path, int count)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            // Each modification's XPath must match exactly count nodes, so a duplicate fails as
            // surely as a missing node.
            Assert.All(MLInstallationVars.webConfigModifications2013, x => Assert.Equal(count, doc.SelectNodes(x).Count));
        }

        // Each element of the file as its path of names and attributes.
        static HashSet<string> Signatures(string path) => new HashSet<string>(XDocument.Load(path).Descendants().Select(e =>
            string.Join("/", e.AncestorsAndSelf().Reverse().Select(a => a.Name + string.Concat(a.Attributes().Select(t => "[" + t.Name + "=" + t.Value + "]"))))));

        /// <summary>
        /// Row 0 is the summary, so the details start at row 1.
        /// </summary>
        static List<DataRow> Details(DataTable table) => table.Rows.Cast<DataRow>().Skip(1).ToList();

        /// <summary>The first row sums the section up: Failed when any row failed, else Passed.</summary>
        static void AssertSummary(DataTable table, bool passed)
        {
            Assert.Equal(passed ? CommonStrings.InstallPass : CommonStrings.InstallFail, table.Rows[0][CommonStrings.InstallTblStatus]);
            // Without at least one detail row, the All check below would pass with nothing to
            // check.
            Assert.NotEmpty(Details(table));
            Assert.Equal(passed, Details(table).All(r => (string)r[CommonStrings.InstallTblStatus] == CommonStrings.InstallPass));
        }

        static Farm Open()
        {
            var farm = new Farm();
            // Set in this process so the program's classes called directly by the tests work on
            // this copy.
            Environment.SetEnvironmentVariable("SP_FARM_HOME", farm.Home);
            return farm;
        }

        static string Lines(params string[] lines) => string.Concat(lines.Select(l => l + NL));

        /// <summary>
        /// Single throws unless exactly one job's key ends with that class name.
        /// </summary>
        static string Title(string jobClass) => MLAdditionalXmlHelper.GetAllMLJobs().Single(j => j.Key.EndsWith("." + jobClass)).Value;

        /// <summary>
        /// Title to job key, last dotted segment to class name, then the single farm.xml object of
        /// that type.
        /// </summary>
        static XElement JobElement(Farm farm, string title) =>
            Objects(farm.Xml(), MLAdditionalXmlHelper.GetAllMLJobs().Single(j => j.Value == title).Key.Split('.').Last()).Single();

        // What a job keeps when it is rebuilt: its persisted values, not its run history.
        static string Settings(XElement job) =>
            string.Join(NL, job.Elements().Where(e => e.Name != "m_HistoryEntries" && e.Name != "m_LastRunTime").Select(e => e.ToString()));

        /// <summary>The rows of each table of <see cref="Personal"/>, ordered by their key, values as text (null for NULL).</summary>
        static Snap Snapshot(Farm farm) => Personal.Keys.ToDictionary(t => t, t =>
        {
            var table = new DataTable();
            // Every column is read, so the comparison also covers columns that must stay as they
            // were.
            using (var adapter = new SqlDataAdapter("SELECT * FROM [dbo].[" + t + "]", farm.ConnectionString("MLStatistics")))
            {
                adapter.Fill(table);
            }
            // Values are formatted in the invariant culture and NULL is kept as null, unlike
            // Farm.Sql; rows are sorted by Key, so the order does not depend on the server.
            return table.Rows.Cast<DataRow>().Select(r => table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName,
                c => r.IsNull(c) ? null : Convert.ToString(r[c], CultureInfo.InvariantCulture))).OrderBy(Key).ToList();
        });

        /// <summary>
        /// The Id is left-padded to 10 so that text order matches numeric order ("7" sorts before
        /// "12"); rows without an Id are keyed by month, site, web and user version.
        /// </summary>
        static string Key(Dictionary<string, string> row) =>
            row.ContainsKey("Id") ? row["Id"].PadLeft(10) : row["Month"] + row["SiteGuid"] + row["WebGuid"] + row["SPUserVersionId"];

        /// <summary>After holds Before with the personal values of the selected rows hidden and everything else as it was.</summary>
        static void AssertHidden(Snap before, Snap after, Func<string, Dictionary<string, string>, bool> selected)
        {
            foreach (var table in Personal.Keys)
            {
                // The expected row is the before row, with Hide applied only to the personal
                // columns, and only when the row is selected.
                var expected = before[table].Select(row => Text(row.ToDictionary(c => c.Key,
                    c => selected(table, row) && Personal[table].Contains(c.Key) ? Hide(c.Value) : c.Value)));
                // Rows are compared as text in snapshot order, so an added, lost or reordered row
                // fails too.
                Assert.Equal(expected, after[table].Select(Text));
            }
        }

        /// <summary>
        /// NULL is written out, so a null value and an empty string stay distinguishable.
        /// </summary>
        static string Text(Dictionary<string, string> row) => string.Join("; ", row.Select(c => c.Key + "=" + (c.Value ?? "NULL")));

        /// <summary>The token of a value (NULL as empty): the first 8 hex digits of its MD5, in capitals; tokens and Anonymous stay.</summary>
        static string Hide(string value)
        {
            // A value containing "Hidden" or "Anonymous" anywhere is kept, and since tokens
            // contain "Hidden", hiding twice changes nothing.
            if (value != null && (value.Contains("Hidden") || value.Contains("Anonymous")))
            {
                return value;
            }
            using (var md5 = MD5.Create())
            {
                // NULL is hashed as "", using Encoding.Default bytes; the first 4 hash bytes
                // become 8 upper-case hex digits inside "[Hidden: ...]".
                return "[Hidden: " + string.Concat(md5.ComputeHash(Encoding.Default.GetBytes(value ?? "")).Take(4).Select(b => b.ToString("X2"))) + "]";
            }
        }
    }
}
