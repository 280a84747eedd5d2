/*
 * Checks -help and each section of -report by comparing the generated text with the farm's XML,
 * SQL rows, log files and sources. Report runs -report into a new file and returns its text, and
 * Cells and Cell read report rows whose cells are separated by '|'. The help test reads the
 * program's sources to learn which reports, commands and parameters the help must list. Most
 * expected values come from the farm itself, so the tests follow the sample data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;
using static DradeNo.Tests.Farm;

namespace DradeNo.Tests
{
    /// <summary>-help and each part of -report.</summary>
    public class ConsoleReportTests
    {
        [Fact]
        public void HelpListsReportsAndEveryCommandWithItsSwitches()
        {
            using (var farm = new Farm())
            {
                string help = farm.Run("-help");
                // Report names are taken from the source: each case label of two or more word
                // characters must appear in the help as a tab, the name and " - ".
                string program = File.ReadAllText(Path.Combine(Farm.Root, "src", "DradeNo", "Program.cs"));
                Assert.Contains("-report <report list> -date <datetype>", help);
                foreach (Match report in Regex.Matches(program, "case \"(\\w{2,})\":"))
                {
                    Assert.Contains("\t" + report.Groups[1].Value + " - ", help);
                }
                var sources = Directory.GetFiles(Path.Combine(Farm.Root, "src", "HarePoint"), "*.cs", SearchOption.AllDirectories);
                // Only sources that declare a [Command("...")] attribute are checked; the first
                // such name in a file is the command.
                foreach (string source in sources.Select(File.ReadAllText).Where(s => s.Contains("[Command(\"")))
                {
                    string command = Regex.Match(source, "\\[Command\\(\"([^\"]+)\"").Groups[1].Value;
                    // The command's block is the help text after "Command name X." up to the next
                    // blank line or the end.
                    string block = Regex.Match(help, "Command name " + Regex.Escape(command) + "\\.\r?\n(.*?)(\r?\n\r?\n|$)", RegexOptions.Singleline).Groups[1].Value;
                    foreach (Match parameter in Regex.Matches(source, "\\[CommandParameter\\(\"([^\"]+)\"(, *(true|false))?"))
                    {
                        // A parameter is Optional only when its attribute says false; true or no
                        // flag means Required. For example, [CommandParameter("path")] gives
                        // Required.
                        string required = parameter.Groups[3].Value == "false" ? "Optional" : "Required";
                        Assert.Matches("\tParameter " + Regex.Escape(parameter.Groups[1].Value) + ":\r?\n\t\t" + required, block);
                    }
                }
            }
        }

        [Fact]
        public void GeneralReportShowsTheDatabasesAndServersOfTheFarm()
        {
            using (var farm = new Farm())
            {
                string report = Report(farm, "general");
                var xml = farm.Xml();
                Assert.Contains("General information:", report);
                Assert.Equal(Name(xml, "MLStatDatabase"), Cell(report, "Stat DB name"));
                Assert.Equal(Name(xml, "MLQueueDatabase"), Cell(report, "Queue DB name"));
                // The server cell shows localhost followed by the farm's SQL port.
                Assert.Equal("localhost," + farm.Port, Cell(report, "Stat DB server"));
                // Record counts must equal the row counts of the Hits and MLSTQueue tables.
                Assert.Equal(farm.Count(Name(xml, "MLStatDatabase"), "Hits").ToString(), Cell(report, "Stat hit record count"));
                Assert.Equal(farm.Count(Name(xml, "MLQueueDatabase"), "MLSTQueue").ToString(), Cell(report, "Queue record count"));
                var servers = Objects(xml, "SPServer").Select(s => (string)s.Attribute("Name")).ToList();
                Assert.Equal(servers.Count.ToString(), Cell(report, "Servers"));
                // Server names are separated by ';' and compared after sorting, so their order
                // does not matter.
                Assert.Equal(servers.OrderBy(s => s), Cell(report, "Server").Split(';').OrderBy(s => s));
                Assert.Equal("Unregistered", Cell(report, "License status"));
            }
        }

        [Fact]
        public void JobsReportShowsEachJobOfTheAddOnAsDeployedOrNot()
        {
            using (var farm = new Farm())
            {
                string report = Report(farm, "jobs");
                var xml = farm.Xml();
                // The jobs the add-on should have are listed in the MLJob elements of
                // Additional.xml.
                var jobs = XDocument.Load(Path.Combine(Farm.Root, "src", "DradeNo", "Additional.xml")).Descendants("MLJob");
                Assert.NotEmpty(jobs);
                foreach (var job in jobs)
                {
                    var cells = Cells(report, (string)job.Attribute("name"));
                    // A job counts as deployed when some object's Type starts with the job's type
                    // followed by a comma.
                    var deployed = xml.Root.Elements("Object").FirstOrDefault(o => ((string)o.Attribute("Type")).StartsWith((string)job.Attribute("type") + ","));
                    if (deployed == null)
                    {
                        // An undeployed job's row shows neither state.
                        Assert.DoesNotContain("Enabled", cells);
                        Assert.DoesNotContain("Disabled", cells);
                        continue;
                    }
                    Assert.Contains((bool)deployed.Element("m_IsDisabled") ? "Disabled" : "Enabled", cells);
                    // The newest history entry by end time gives the status the row must show; a
                    // job with no history skips this check.
                    var last = deployed.Elements("m_HistoryEntries").Elements().OrderByDescending(h => (DateTime)h.Element("m_EndTime")).FirstOrDefault();
                    if (last != null)
                    {
                        Assert.Contains((string)last.Element("m_Status"), cells);
                    }
                }
            }
        }

        [Fact]
        public void MissingsReportListsUndefinedFeaturesAndUnloadableWebParts()
        {
            using (var farm = new Farm())
            {
                string report = Report(farm, "missings");
                // Defined features are known by Id; activated ones come from the content
                // database's Features table, with duplicates removed.
                var defined = new HashSet<Guid>(Objects(farm.Xml(), "SPFeatureDefinition").Select(d => (Guid)d.Attribute("Id")));
                var activated = farm.Sql("WSS_Content", "SELECT [FeatureId] FROM [dbo].[Features]").Select(r => Guid.Parse(r["FeatureId"])).Distinct().ToList();
                Assert.Contains("Missing features and web parts:", report);
                // At least one activated feature must lack a definition, so the listing is really
                // tested.
                Assert.Contains(activated, f => !defined.Contains(f));
                foreach (Guid feature in activated)
                {
                    // A feature Id appears in the report exactly when it has no definition.
                    Assert.Equal(!defined.Contains(feature), report.Contains(feature.ToString()));
                }
                // Each row becomes "class, assembly|type id", so the loadable type name and the Id
                // can be split apart at '|'.
                var webParts = farm.Sql("WSS_Content", "SELECT [tp_Class] + ', ' + [tp_Assembly] + '|' + CAST([tp_WebPartTypeId] AS nvarchar(36)) AS [w] FROM [dbo].[AllWebParts]").Select(r => r["w"]).ToList();
                // With throwOnError false, Type.GetType returns null for a type that cannot be
                // loaded; at least one such web part must exist.
                Assert.Contains(webParts, w => Type.GetType(w.Split('|')[0], false) == null);
                foreach (var webPart in webParts.Select(w => w.Split('|')))
                {
                    // The web part's type Id appears in lower case exactly when its type cannot be
                    // loaded.
                    Assert.Equal(Type.GetType(webPart[0], false) == null, report.Contains(webPart[1].ToLowerInvariant()));
                }
            }
        }

        [Fact]
        public void PoliciesReportShowsThePoliciesAndFiltersOfTheFarm()
        {
            using (var farm = new Farm())
            {
                string report = Report(farm, "policies");
                var policies = farm.Xml().Descendants("m_Policies").Single();
                foreach (var policy in policies.Elements().Where(p => !p.HasElements))
                {
                    // The policy name is the row's first cell and the value its second, compared
                    // without regard to case.
                    Assert.Equal(policy.Value, Cell(report, policy.Name.LocalName), StringComparer.OrdinalIgnoreCase);
                }
                Assert.Equal(string.Join("; ", policies.Element("disabledReports").Elements().Select(e => e.Value)), Cell(report, "Blocked reports"));
                foreach (var type in policies.Element("reportSecurityDataTypeCollection").Descendants("Item"))
                {
                    // A security type's row is the single row whose first cell ends with a space
                    // and the display name; its value is the second cell.
                    string line = report.Split('\n').Single(l => l.Split('|')[0].TrimEnd().EndsWith(" " + (string)type.Element("m_DisplayName")));
                    Assert.Equal((string)type.Element("m_Value"), line.Split('|')[1].Trim(), StringComparer.OrdinalIgnoreCase);
                }
                // The search starts at the filters heading, so rows above it that have the same
                // first cell are not matched.
                string filters = report.Substring(report.IndexOf("Global data collection filters:"));
                foreach (var rule in farm.Xml().Descendants("m_EffectiveDataFilterRules").Descendants("Item"))
                {
                    // Each effective filter rule has a row keyed by its field Id, holding its
                    // operator and expression.
                    var cells = Cells(filters, (string)rule.Element("m_FieldId"));
                    Assert.Contains((string)rule.Element("m_Relop"), cells);
                    Assert.Contains((string)rule.Element("m_Expression"), cells);
                }
            }
        }

        [Fact]
        public void FeaturesReportShowsWhereTheSiteFeatureIsActive()
        {
            using (var farm = new Farm())
            {
                string report = Report(farm, "features");
                var xml = farm.Xml();
                var sites = Objects(xml, "SPSiteData").ToList();
                Assert.NotEmpty(sites);
                foreach (var site in sites)
                {
                    // Sites with UI version 4 or lower use MLStatSite14, and later ones use
                    // MLStatSite; for example, 4 gives MLStatSite14 and 15 gives MLStatSite.
                    string feature = (int)site.Element("m_UIVersion") <= 4 ? "MLStatSite14" : "MLStatSite";
                    string id = (string)Objects(xml, "SPFeatureDefinition").Single(d => (string)d.Attribute("Name") == feature).Attribute("Id");
                    bool active = site.Elements("m_Features").Elements().Any(i => i.Value == id);
                    // The cell is Enabled exactly when the site has that feature's Id among its
                    // features.
                    Assert.Equal(active ? "Enabled" : "Disabled", Cell(report, (string)site.Attribute("Name")));
                }
            }
        }

        [Fact]
        public void LogsReportShowsTheAddOnEntriesOfThePeriod()
        {
            using (var farm = new Farm())
            {
                DateTime from = new DateTime(2026, 12, 13, 12, 30, 0), to = new DateTime(2026, 12, 13, 14, 30, 0);
                // The "s" format writes the sortable date and time that the fromto switch takes.
                string report = Report(farm, "logs", "-date", "fromto", from.ToString("s"), to.ToString("s"));
                Assert.Contains("ULS Logs from", report);
                var ids = new[] { "rv", "sv", "ds", "ak", "em", "vk", "ip" };
                // Every log file in the farm's Logs folder, skipping its header line, with
                // tab-separated fields.
                var entries = Directory.GetFiles(farm.PathOf("Logs"), "*.log").SelectMany(f => File.ReadAllLines(f).Skip(1)).Select(l => l.Split('\t'));
                int expected = 0;
                foreach (var entry in entries)
                {
                    DateTime time = DateTime.ParseExact(entry[0].Trim(), "MM/dd/yyyy HH:mm:ss.ff", CultureInfo.InvariantCulture);
                    // An entry is wanted when its area (field 3) is the add-on's, its field 5
                    // starts with one of the ids regardless of case, and its time lies within the
                    // range, both ends included.
                    bool wanted = entry[3].Trim() == "HarePoint Analytics" && ids.Any(i => entry[5].StartsWith(i, StringComparison.OrdinalIgnoreCase))
                        && time >= from && time <= to;
                    expected += wanted ? 1 : 0;
                    // The message in field 7 appears in the report exactly when the entry is
                    // wanted.
                    Assert.Equal(wanted, report.Contains(entry[7].Trim()));
                }
                // At least one entry must fall in the range, or the check would prove nothing.
                Assert.True(expected > 0);
            }
        }

        [Fact]
        public void WebConfigModificationsReportShowsTheAddOnsModifications()
        {
            using (var farm = new Farm())
            {
                farm.Edit("farm.xml", text =>
                {
                    var xml = XDocument.Parse(text);
                    // The content web service is the SPWebService whose Name is empty.
                    var content = Objects(xml, "SPWebService").Single(s => (string)s.Attribute("Name") == "");
                    // One modification belongs to the add-on's owner and one to another owner; the
                    // report must list only the first.
                    content.Add(new XElement("m_WebConfigModifications",
                        Modification("add[@name='AddOnModule']", "configuration/system.webServer/modules", "MAPILabStatistics"),
                        Modification("add[@name='OtherModule']", "configuration/system.webServer/modules", "SomeoneElse")));
                    return xml.ToString();
                });
                string report = Report(farm, "webconfmods");
                Assert.Contains("configuration/system.webServer/modules", report.Split('\n').Single(l => l.Contains("add[@name='AddOnModule']")));
                Assert.DoesNotContain("OtherModule", report);
            }
        }

        [Fact]
        public void InstallationReportChecksTheFarmsAssembliesAndFeatures()
        {
            using (var farm = new Farm())
            {
                string report = Report(farm, "installation");
                // Keeps only table rows with more than four cells, trimmed, so that column 4 holds
                // the check result.
                var lines = report.Split('\n').Select(l => l.Split('|').Select(c => c.Trim()).ToArray()).Where(c => c.Length > 4).ToList();
                string gac = farm.PathOf("Windows", "assembly", "GAC_MSIL");
                var assemblies = lines.Where(c => c[1].StartsWith("DevExpress.")).ToList();
                Assert.NotEmpty(assemblies);
                foreach (var row in assemblies)
                {
                    // Column 1 is the assembly's path relative to GAC_MSIL, with '\' turned into
                    // '/'; the result is Passed exactly when that file exists.
                    Assert.Equal(File.Exists(Path.Combine(gac, row[1].Replace('\\', '/'))) ? "Passed" : "Failed", row[4]);
                }
                var defined = Objects(farm.Xml(), "SPFeatureDefinition").Select(d => (string)d.Attribute("Name")).ToList();
                // Feature rows are those whose first cell is the feature-section label and whose
                // second cell is not empty.
                var features = lines.Where(c => c[0] == "Fenmebex Analytics features" && c[1] != "").ToList();
                // At least one listed feature must lack a definition, so both results occur.
                Assert.Contains(features, c => !defined.Contains(c[1]));
                foreach (var row in features)
                {
                    Assert.Equal(defined.Contains(row[1]) ? "Passed" : "Failed", row[4]);
                }
            }
        }

        [Fact]
        public void ReportGoesToTheDocumentLibrary()
        {
            using (var farm = new Farm())
            {
                // When -path is a document library URL, the report is stored in that library,
                // which is the content folder for that site in the farm.
                string output = farm.Run("-report", "policies", "-path", "http://portal.example/Shared Documents");
                Assert.Contains("Report was generated and saved succesfully", output);
                string file = Directory.GetFiles(farm.PathOf("content", "portal.example", "Shared Documents"), "*.log").Single();
                string report = File.ReadAllText(file);
                Assert.Contains("Policies:", report);
                Assert.Equal((string)farm.Xml().Descendants("cacheLimit").Single(), Cell(report, "cacheLimit"));
            }
        }

        /// <summary>Runs -report with the arguments to a new file and returns the file's text.</summary>
        static string Report(Farm farm, params string[] args)
        {
            // A new Guid in the name keeps several reports in one test from overwriting each
            // other.
            string path = farm.PathOf("report-" + Guid.NewGuid().ToString("N") + ".log");
            string output = farm.Run(new[] { "-report" }.Concat(args).Concat(new[] { "-path", path }).ToArray());
            // The success message is matched as the program prints it, and the output is shown if
            // the check fails.
            Assert.True(output.Contains("Report was generated and saved succesfully"), output);
            return File.ReadAllText(path);
        }

        /// <summary>The trimmed cells of the first table row whose first cell is that text.</summary>
        static string[] Cells(string report, string first)
        {
            // Rows with only one cell are skipped; when no row matches, the assertion shows the
            // whole report.
            var line = report.Split('\n').Select(l => l.Split('|')).FirstOrDefault(c => c.Length > 1 && c[0].Trim() == first);
            Assert.True(line != null, "no row " + first + " in:\n" + report);
            return line.Select(c => c.Trim()).ToArray();
        }

        /// <summary>
        /// The second cell of that row, which is the value next to its label.
        /// </summary>
        static string Cell(string report, string first) => Cells(report, first)[1];

        static string Name(XDocument xml, string type) => (string)Objects(xml, type).Single().Attribute("Name");

        static XElement Modification(string name, string path, string owner)
        {
            // m_Value is an empty element named by the part before '['; for example,
            // "add[@name='X']" gives "<add />".
            return new XElement("Item", new XElement("m_Name", name), new XElement("m_Path", path), new XElement("m_Owner", owner),
                new XElement("m_Sequence", 0), new XElement("m_Type", "EnsureChildNode"), new XElement("m_Value", "<" + name.Split('[')[0] + " />"));
        }
    }
}
