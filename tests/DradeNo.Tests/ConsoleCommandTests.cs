/*
 * Runs each console command against a fresh sample Farm and checks the effect in the farm's XML
 * (farm.Xml), its SQL rows (farm.Sql) or its files (farm.PathOf). Each test builds its own Farm
 * inside a using block, so no state is shared between tests. Expected values come from the farm's
 * own data, read before and after the command, rather than from fixed numbers. The static helpers
 * at the end read policies, list items, custom reports and user logins from that data, and Token
 * rebuilds the hidden form that encrypt-users should produce.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Xunit;
using static DradeNo.Tests.Farm;

namespace DradeNo.Tests
{
    /// <summary>Each command of CommandsService on a fresh sample farm.</summary>
    public class ConsoleCommandTests
    {
        /// <summary>
        /// get-policies prints one "name - value" line for each plain policy and one joined line
        /// for each list policy, then "Done." as the last line.
        /// </summary>
        [Fact]
        public void GetPoliciesPrintsEachPolicyOfTheFarm()
        {
            using (var farm = new Farm())
            {
                var lines = Lines(farm.Run("get-policies"));
                var xml = farm.Xml();
                var policies = Policies(xml);
                // Only leaf policies (those without child elements) print as a single value; the
                // list policies are checked one by one below.
                foreach (var policy in policies.Elements().Where(p => !p.HasElements))
                {
                    // The comparison ignores case, so a name or value printed in a different case
                    // from the XML still matches.
                    Assert.Contains(policy.Name.LocalName + " - " + policy.Value, lines, StringComparer.OrdinalIgnoreCase);
                }
                Assert.Contains("disabledReports - " + string.Join("; ", Items(policies, "disabledReports")), lines);
                // disabledSiteCollections stores site Ids, but the command prints each site's Name
                // (its URL), so every Id is mapped through the SPSiteData with that Id. Single
                // throws if an Id has no site or more than one.
                var urls = Items(policies, "disabledSiteCollections").Select(id => (string)Objects(xml, "SPSiteData").Single(s => (string)s.Attribute("Id") == id).Attribute("Name"));
                Assert.Contains("disabledSiteCollections - " + string.Join("; ", urls), lines);
                // Each security data type prints as "m_Command = m_Value", and the pairs are
                // joined with "; ".
                var types = policies.Element("reportSecurityDataTypeCollection").Descendants("Item").Select(t => t.Element("m_Command").Value + " = " + t.Element("m_Value").Value);
                Assert.Contains("reportSecurityDataTypeCollection - " + string.Join("; ", types), lines);
                Assert.Equal("Done.", lines.Last());
            }
        }

        [Fact]
        public void SetPolicyChangesABoolAndAnIntPolicy()
        {
            using (var farm = new Farm())
            {
                var before = Policies(farm.Xml());
                // A missing element counts as false, so the command then sets true.
                bool collect = (bool?)before.Element("collectAccessDenied") ?? false;
                // The switch value is lower case while the XML element is camel case, so policy
                // names must match without regard to case.
                farm.Run("set-policy", "-name", "collectaccessdenied", "-value", (!collect).ToString());
                farm.Run("set-policy", "-name", "cacheexpiration", "-value", "77");
                var after = Policies(farm.Xml());
                Assert.Equal(!collect, (bool)after.Element("collectAccessDenied"));
                Assert.Equal(77, (int)after.Element("cacheExpiration"));
                // securityCacheExpiration ends with the same text as cacheExpiration; it must not
                // become 77, which shows the name is matched whole and not as a suffix.
                Assert.NotEqual(77, (int)after.Element("securityCacheExpiration"));
            }
        }

        [Fact]
        public void SetPolicyChangesTheMailPriority()
        {
            using (var farm = new Farm())
            {
                string current = (string)Policies(farm.Xml()).Element("mailPriority");
                // Picks the first allowed value that differs from the current one; for example,
                // current "high" gives "low".
                string other = new[] { "high", "low", "normal" }.First(p => p != current);
                farm.Run("set-policy", "-name", "mailpriority", "-value", other);
                Assert.Equal(other, (string)Policies(farm.Xml()).Element("mailPriority"));
            }
        }

        [Fact]
        public void SetPolicyDisablesAndEnablesReports()
        {
            using (var farm = new Farm())
            {
                var reports = Items(Policies(farm.Xml()), "disabledReports");
                // The sample farm must already block at least one report, so that enabling
                // reports[0] removes something.
                Assert.NotEmpty(reports);
                farm.Run("set-policy", "-name", "disablereport", "-value", "TopVisitors");
                farm.Run("set-policy", "-name", "enablereport", "-value", reports[0]);
                // Disabling appends to the end and enabling removes the entry, so [A, B] becomes
                // [B, TopVisitors]. This assumes TopVisitors was not already in the list.
                Assert.Equal(reports.Skip(1).Concat(new[] { "TopVisitors" }), Items(Policies(farm.Xml()), "disabledReports"));
            }
        }

        [Fact]
        public void SetPolicyDisablesAndEnablesSiteCollections()
        {
            using (var farm = new Farm())
            {
                var xml = farm.Xml();
                // The Id of the feature definition named MLStatSite, which is the feature that
                // disabling a site collection should deactivate.
                string feature = (string)Objects(xml, "SPFeatureDefinition").Single(d => (string)d.Attribute("Name") == "MLStatSite").Attribute("Id");
                // The first site that has this feature active, so its removal can be observed.
                var site = Objects(xml, "SPSiteData").First(s => s.Elements("m_Features").Elements().Any(f => f.Value == feature));
                // The sample farm holds exactly one disabled site collection; Single fails
                // otherwise.
                string disabled = Items(Policies(xml), "disabledSiteCollections").Single();
                string disabledUrl = (string)Objects(xml, "SPSiteData").Single(s => (string)s.Attribute("Id") == disabled).Attribute("Name");
                farm.Run("set-policy", "-name", "disablesitecollection", "-value", (string)site.Attribute("Name"));
                farm.Run("set-policy", "-name", "enablesitecollection", "-value", disabledUrl);
                xml = farm.Xml();
                // After one site is disabled and the previously disabled one is re-enabled, the
                // list holds only the new site's Id.
                Assert.Equal(new[] { (string)site.Attribute("Id") }, Items(Policies(xml), "disabledSiteCollections"));
                // Re-reads the same site from the updated XML, because the earlier element comes
                // from the old snapshot.
                site = Objects(xml, "SPSiteData").Single(s => s.Attribute("Id").Value == site.Attribute("Id").Value);
                Assert.DoesNotContain(feature, site.Elements("m_Features").Elements().Select(f => f.Value));
            }
        }

        [Fact]
        public void SetPolicyDisablesAndEnablesAWebApplication()
        {
            using (var farm = new Farm())
            {
                var xml = farm.Xml();
                var app = Objects(xml, "SPWebApplication").First();
                // The web application's sites are the SPSiteData objects whose Parent equals the
                // application's Id.
                var sites = Objects(xml, "SPSiteData").Where(s => (string)s.Attribute("Parent") == (string)app.Attribute("Id")).ToList();
                string url = (string)sites.First().Attribute("Name");
                // disablewebapp receives the URL of one site and must disable every site of that
                // site's web application.
                farm.Run("set-policy", "-name", "disablewebapp", "-value", url);
                // Both sides are sorted, because the order in which the command stores the Ids
                // does not matter here.
                Assert.Equal(sites.Select(s => (string)s.Attribute("Id")).OrderBy(i => i), Items(Policies(farm.Xml()), "disabledSiteCollections").OrderBy(i => i));
                farm.Run("set-policy", "-name", "enablewebapp", "-value", url);
                // Enabling the web application again clears the whole list.
                Assert.Empty(Items(Policies(farm.Xml()), "disabledSiteCollections"));
            }
        }

        [Fact]
        public void GetDataKeepDaysPrintsTheRetentionOfTheClearJob()
        {
            using (var farm = new Farm())
            {
                var lines = Lines(farm.Run("get-data-keep-days"));
                // Each field of the clear job whose name ends in "Days" is one retention group,
                // and each must be printed as "name - value".
                var days = Objects(farm.Xml(), "MLClearStatisticsJob").Single().Elements().Where(e => e.Name.LocalName.EndsWith("Days")).ToList();
                // Without at least one field, the loop below would pass without checking anything.
                Assert.NotEmpty(days);
                foreach (var field in days)
                {
                    Assert.Contains(field.Name.LocalName + " - " + field.Value, lines);
                }
                Assert.Equal("Done.", lines.Last());
            }
        }

        [Fact]
        public void SetDataKeepDaysChangesOneGroup()
        {
            using (var farm = new Farm())
            {
                var job = Objects(farm.Xml(), "MLClearStatisticsJob").Single();
                // Adding 11 to the current value guarantees a change; a missing field counts as 0,
                // so the new value becomes 11.
                int days = ((int?)job.Element("visitsMainDays") ?? 0) + 11;
                // Group "VisitsMain" maps to the visitsMainDays field.
                farm.Run("set-data-keep-days", "-group", "VisitsMain", "-days", days.ToString());
                var after = Objects(farm.Xml(), "MLClearStatisticsJob").Single();
                Assert.Equal(days, (int)after.Element("visitsMainDays"));
                // The other group must stay the same. The values are compared as strings, so a
                // field that is missing both before and after also passes.
                Assert.Equal((string)job.Element("searchesMainDays"), (string)after.Element("searchesMainDays"));
            }
        }

        [Fact]
        public void UseDefaultThemeSwitchesTheTheme()
        {
            using (var farm = new Farm())
            {
                // Each direction prints its own message and writes m_UseDefaultTheme on the single
                // MLConfig.
                Assert.Contains("Default theme is using now.", farm.Run("use-default-theme", "-default", "true"));
                Assert.True((bool)Objects(farm.Xml(), "MLConfig").Single().Element("m_UseDefaultTheme"));
                Assert.Contains("Current theme is using now.", farm.Run("use-default-theme", "-default", "false"));
                Assert.False((bool)Objects(farm.Xml(), "MLConfig").Single().Element("m_UseDefaultTheme"));
            }
        }

        [Fact]
        public void CopyAppBinContentCreatesTheJobThenCopiesTheResources()
        {
            using (var farm = new Farm())
            {
                // The first run only creates the timer job, and a second run executes it.
                Assert.Contains("Timer job \"MLSTCopyAppBinContent\" created...", farm.Run("copy-appbincontent"));
                Assert.Single(Objects(farm.Xml(), "MLCopyAppBinContentJobDefinition"), j => (string)j.Attribute("Name") == "MLSTCopyAppBinContent");
                Assert.Contains("Timer job \"MLSTCopyAppBinContent\" executed...", farm.Run("copy-appbincontent"));
                // The resource files that the job copies; the folder must not be empty, or the
                // byte checks below would test nothing.
                var resources = Directory.GetFiles(farm.PathOf("15", "MAPILab", "Resources"));
                Assert.NotEmpty(resources);
                foreach (var app in Objects(farm.Xml(), "SPWebApplication"))
                {
                    // Each web application's m_Path folder must receive an App_GlobalResources
                    // copy of every resource, with identical bytes.
                    string target = farm.PathOf(app.Descendants("m_Path").Single().Value, "App_GlobalResources");
                    foreach (string resource in resources)
                    {
                        Assert.Equal(File.ReadAllBytes(resource), File.ReadAllBytes(Path.Combine(target, Path.GetFileName(resource))));
                    }
                }

                // -wmi starts the command on each content server (this machine), which copies them again.
                string copied = Path.Combine(farm.PathOf(Objects(farm.Xml(), "SPWebApplication").First().Descendants("m_Path").Single().Value, "App_GlobalResources"), Path.GetFileName(resources[0]));
                // Deleting one copy lets the -wmi run be observed, because only a new copy can
                // bring the file back.
                File.Delete(copied);
                Assert.Contains("Command started successfully...", farm.Run("copy-appbincontent", "-wmi"));
                // The -wmi run returns once the command has started, so the test polls up to 600 ×
                // 100 ms (about 60 seconds) for the file to reappear.
                for (int i = 0; i < 600 && !File.Exists(copied); i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                Assert.True(File.Exists(copied));
            }
        }

        [Fact]
        public void EncryptUsersHidesTheLogins()
        {
            using (var farm = new Farm())
            {
                // Logins are keyed by the SPUsers Id, so each row can be matched after encryption.
                var before = Logins(farm);
                Assert.Contains("Done.", farm.Run("encrypt-users"));
                var after = Logins(farm);
                // Encryption rewrites logins in place and neither adds nor removes users.
                Assert.Equal(before.Keys, after.Keys);
                foreach (var user in before)
                {
                    // Logins that contain "Anonymous" stay unchanged; every other login becomes
                    // the Token of its old value.
                    Assert.Equal(user.Value.Contains("Anonymous") ? user.Value : Token(user.Value), after[user.Key]);
                }
            }
        }

        [Fact]
        public void RestartSPTimerRestartsEachTimerServerAndReportsTheUnreachable()
        {
            using (var farm = new Farm())
            {
                // Adds a server named "unlisted" with the Application role and, on it, an instance
                // of the farm's timer service. The restart therefore has one server it cannot
                // reach.
                farm.Edit("farm.xml", text =>
                {
                    var xml = XDocument.Parse(text);
                    string timer = (string)Objects(xml, "SPTimerService").Single().Attribute("Id");
                    string farmId = (string)Objects(xml, "SPFarm").Single().Attribute("Id");
                    string server = Guid.NewGuid().ToString();
                    // The instance's m_Service holds the timer service's Id, which links the new
                    // instance to that service; its Parent is the new server.
                    xml.Root.Add(Object("Microsoft.SharePoint.Administration.SPServer", server, "unlisted", farmId, new XElement("m_Role", "Application")),
                        Object("Microsoft.SharePoint.Administration.SPTimerServiceInstance", Guid.NewGuid().ToString(), "", server, new XElement("m_Service", timer)));
                    return xml.ToString();
                });
                var lines = Lines(farm.Run("restart-sptimer"));
                // Exactly one error line, for the unreachable server, and exactly one success
                // line, for the reachable one.
                Assert.Single(lines, l => l.StartsWith("ERROR: Server error."));
                Assert.Single(lines, l => l.EndsWith(" was started successfully."));
                Assert.Equal("Done.", lines.Last());
                string name = (string)Objects(farm.Xml(), "SPTimerService").Single().Attribute("Name");
                // services.xml in the farm folder records each service's status by name; the timer
                // service must end as Running.
                var service = XDocument.Load(farm.PathOf("services.xml")).Descendants("service").Single(s => (string)s.Attribute("name") == name);
                Assert.Equal("Running", (string)service.Attribute("status"));
            }
        }

        [Fact]
        public void CompleteUpgradeAddsWhatTheFarmLacks()
        {
            using (var farm = new Farm())
            {
                // Kept to show afterwards that complete-upgrade changed web.config.
                string webConfig = File.ReadAllText(farm.PathOf("wwwroot", "portal", "web.config"));
                Assert.Equal("Done.", Lines(farm.Run("complete-upgrade")).Last());
                var xml = farm.Xml();
                var defined = Objects(xml, "SPFeatureDefinition").Select(d => (string)d.Attribute("Name")).ToList();
                // Every folder under the FEATURES template directory must end with a feature
                // definition of the same name.
                foreach (string feature in Directory.GetDirectories(farm.PathOf("15", "TEMPLATE", "FEATURES")))
                {
                    Assert.Contains(Path.GetFileName(feature), defined);
                }
                var jobs = XDocument.Load(Path.Combine(Farm.Root, "src", "DradeNo", "Additional.xml")).Descendants("MLJob");
                foreach (var job in jobs)
                {
                    // A job counts as added when some object's Type starts with the job's type
                    // name followed by a comma, that is, the type name before the assembly part.
                    Assert.Contains(xml.Root.Elements("Object"), o => ((string)o.Attribute("Type")).StartsWith((string)job.Attribute("type") + ","));
                }
                Assert.NotEqual(webConfig, File.ReadAllText(farm.PathOf("wwwroot", "portal", "web.config")));
            }
        }

        [Fact]
        public void ClearCustomReportsRemovesThemAll()
        {
            using (var farm = new Farm())
            {
                // The sample farm must have custom reports, or the removal could not be observed.
                Assert.NotEmpty(Reports(farm));
                farm.Run("clear-custom-reports");
                Assert.Empty(Reports(farm));
            }
        }

        [Fact]
        public void CustomReportsExportWritesEachReport()
        {
            using (var farm = new Farm())
            {
                string path = farm.PathOf("export.xml");
                farm.Run("custom-reports-export", "-path", path);
                // The export keeps the stored order, with one CustomReport element per report.
                Assert.Equal(Reports(farm), XDocument.Load(path).Root.Elements("CustomReport").Select(e => e.Value));
            }
        }

        [Fact]
        public void CustomReportsImportAddsTheFilesReports()
        {
            using (var farm = new Farm())
            {
                var before = Reports(farm);
                string report = "<ReportDefinition Code=\"CR_IMPORTED\"><Title>Imported</Title></ReportDefinition>";
                string path = farm.PathOf("import.xml");
                // The report XML goes in as text, so XElement escapes it and the import must read
                // it back as a string.
                File.WriteAllText(path, new XElement("CustomReports", new XElement("CustomReport", report)).ToString());
                farm.Run("custom-reports-import", "-path", path);
                // Imported reports are appended after the existing ones.
                Assert.Equal(before.Concat(new[] { report }), Reports(farm));
            }
        }

        [Fact]
        public void CustomReportsRemoveRemovesTheReportOfThatCode()
        {
            using (var farm = new Farm())
            {
                var before = Reports(farm);
                // The code comes from the Code attribute of the first stored report.
                string code = (string)XElement.Parse(before[0]).Attribute("Code");
                Assert.Contains("Report " + code + " was successfully removed.", farm.Run("custom-reports-remove", "-code", code));
                // Only the first report goes, and the rest keep their order.
                Assert.Equal(before.Skip(1), Reports(farm));
                // Removing the same code again finds nothing and reports this instead of failing.
                Assert.Contains("Report " + code + " was not found.", farm.Run("custom-reports-remove", "-code", code));
            }
        }

        static List<string> Lines(string output)
        {
            // Splits on '\n' and trims a trailing '\r' so that LF and CRLF output both work, then
            // drops empty lines so Last() sees "Done.". For example, "a\r\n\r\nDone.\r\n" gives
            // ["a", "Done."].
            return output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
        }

        static XElement Object(string type, string id, string name, string parent, params object[] fields)
        {
            // Builds an element in the farm's Object form: the type gets ", Microsoft.SharePoint"
            // appended, Version is 1 and fields become child elements.
            return new XElement("Object", new XAttribute("Type", type + ", Microsoft.SharePoint"), new XAttribute("Id", id),
                new XAttribute("Name", name), new XAttribute("Parent", parent), new XAttribute("Version", 1), fields);
        }

        static XElement Policies(XDocument xml)
        {
            // Single throws unless the farm has exactly one MLConfig.
            return Objects(xml, "MLConfig").Single().Element("m_Policies");
        }

        static List<string> Items(XElement parent, string name)
        {
            // Values of the children of each child element with that name; the list is empty when
            // there is no such element.
            return parent.Elements(name).Elements().Select(e => e.Value).ToList();
        }

        static List<string> Reports(Farm farm)
        {
            return Objects(farm.Xml(), "MLConfig").Single().Elements("m_CustomReports").Elements().Select(e => e.Value).ToList();
        }

        static Dictionary<long, string> Logins(Farm farm)
        {
            // Each row is read by column name as text. ToDictionary throws on a duplicate Id and
            // long.Parse on a non-numeric one.
            return farm.Sql("MLStatistics", "SELECT [Id], [Login] FROM [dbo].[SPUsers]").ToDictionary(r => long.Parse(r["Id"]), r => r["Login"]);
        }

        /// <summary>The encryption's token: the first 8 hex digits of the MD5.</summary>
        static string Token(string value)
        {
            using (var md5 = MD5.Create())
            {
                // Encoding.Default is the ANSI code page on .NET Framework and UTF-8 on .NET Core,
                // so non-ASCII logins match only if the command encodes them the same way. "X2"
                // gives uppercase hex.
                string hash = string.Concat(md5.ComputeHash(Encoding.Default.GetBytes(value)).Select(b => b.ToString("X2")));
                // For example, a hash starting "0A1B2C3D" gives "[Hidden: 0A1B2C3D]".
                return "[Hidden: " + hash.Substring(0, 8) + "]";
            }
        }
    }
}
