/*
 * Exercises failure paths of the console. These are missing or bad switches, bad -report
 * arguments, rejected policy values, unknown data groups and missing files. Most tests snapshot
 * farm.xml or the affected fields first and check that they are unchanged afterwards. The helpers
 * at the end fetch the single MLConfig or the single clear job from the farm's XML.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DradeNo.Tests
{
    /// <summary>The rules the console jobs rest on: switch parsing, -report arguments, value checks.</summary>
    public class ConsoleErrorTests
    {
        [Fact]
        public void CommandSwitchesAreParsedBeforeAnythingChanges()
        {
            using (var farm = new Farm())
            {
                // The text snapshot lets any write to farm.xml be detected, even one that does not
                // change any value.
                string xml = File.ReadAllText(farm.PathOf("farm.xml"));
                // Each message comes from switch parsing, and the farm file is checked below to
                // show that no command ran.
                Assert.Contains("Required parameter -group is missing.", farm.Run("set-data-keep-days", "-days", "5"));
                Assert.Contains("Missing value for parameter -days.", farm.Run("set-data-keep-days", "-group", "visitsmain", "-days"));
                // A switch followed directly by another switch counts as having no value.
                Assert.Contains("Missing value for parameter -group.", farm.Run("set-data-keep-days", "-group", "-days", "5"));
                // Unknown names are rejected with the list of supported names.
                Assert.Contains("Parameter -name only supports next values showanalyzetab, cachelimit", farm.Run("set-policy", "-name", "nosuchpolicy", "-value", "1"));
                // Non-numeric days fail the Int32 conversion.
                Assert.Contains("Parameter -days should have a Int32 type.", farm.Run("set-data-keep-days", "-group", "visitsmain", "-days", "many"));
                // An unknown command prints nothing but whitespace.
                Assert.Equal("", farm.Run("no-such-command", "-days", "5").Trim());
                Assert.Equal(xml, File.ReadAllText(farm.PathOf("farm.xml")));

                // -default with no value counts as true.
                Assert.Contains("Default theme is using now.", farm.Run("use-default-theme", "-default"));
                Assert.True((bool)Config(farm).Element("m_UseDefaultTheme"));
            }
        }

        [Fact]
        public void ReportArgumentsAreChecked()
        {
            using (var farm = new Farm())
            {
                string path = farm.PathOf("report.log");
                // Each bad -report call prints an error and never creates the file; this is
                // checked after the last call.
                Assert.Contains("missing -path argument", farm.Run("-report", "general"));
                Assert.Contains("missing -date argument", farm.Run("-report", "logs", "-path", path));
                Assert.Contains("Unknown date type last. There are only fromto and tonow types", farm.Run("-report", "logs", "-date", "last", "h", "1", "-path", path));
                Assert.Contains("Unknown unti type w. There are only h,m,d.", farm.Run("-report", "logs", "-date", "tonow", "w", "1", "-path", path));
                // A -path switch with no value prints the hint to use -help.
                Assert.Contains("For information about syntax use -help argument.", farm.Run("-report", "general", "-path"));
                Assert.False(File.Exists(path));

                // An unknown report name is reported, but the known policies section is still
                // written to the file.
                Assert.Contains("unknown report everything", farm.Run("-report", "everything", "policies", "-path", path));
                Assert.Contains("Policies:", File.ReadAllText(path));
            }
        }

        [Fact]
        public void SetPolicyRejectsBadValuesAndKeepsTheFarm()
        {
            using (var farm = new Farm())
            {
                string xml = File.ReadAllText(farm.PathOf("farm.xml"));
                // "yes" is not a bool and "2.5" is not an integer, so both fail the same way.
                string syntax = "ERROR: Exception of type 'HarePoint.Analytics.Utility.Commands.MLSyntaxException' was thrown.";
                Assert.Contains(syntax, farm.Run("set-policy", "-name", "showanalyzetab", "-value", "yes"));
                Assert.Contains(syntax, farm.Run("set-policy", "-name", "crawlerthreadcount", "-value", "2.5"));
                // Mail priority values are checked with case, so "High" is rejected.
                Assert.Contains("ERROR: Only high, low, normal values are available.", farm.Run("set-policy", "-name", "mailpriority", "-value", "High"));
                // A URL with no matching site collection gives an error.
                Assert.Contains("ERROR: ", farm.Run("set-policy", "-name", "disablesitecollection", "-value", "http://nowhere.example"));
                Assert.Equal(xml, File.ReadAllText(farm.PathOf("farm.xml")));
            }
        }

        [Fact]
        public void OtherCommandsReportUnknownGroupsAndFiles()
        {
            using (var farm = new Farm())
            {
                // Snapshot of every retention field, compared field by field after the bad group
                // is rejected.
                var job = Job(farm).Elements().Where(e => e.Name.LocalName.EndsWith("Days")).ToList();
                var reports = Config(farm).Element("m_CustomReports").ToString();
                Assert.Contains("Unknown data group - weekly.", farm.Run("set-data-keep-days", "-group", "weekly", "-days", "5"));
                Assert.All(job, field => Assert.Equal(field.Value, Job(farm).Element(field.Name).Value));
                string missing = farm.PathOf("missing.xml");
                // A missing import file gives an error, and the stored reports stay unchanged.
                Assert.Contains("ERROR: File " + missing + " not found.", farm.Run("custom-reports-import", "-path", missing));
                Assert.Equal(reports, Config(farm).Element("m_CustomReports").ToString());
            }
        }

        static XElement Object(Farm farm, string type)
        {
            // Single throws unless the farm has exactly one object of the type.
            return Farm.Objects(farm.Xml(), type).Single();
        }

        static XElement Config(Farm farm)
        {
            return Object(farm, "MLConfig");
        }

        static XElement Job(Farm farm)
        {
            return Object(farm, "MLClearStatisticsJob");
        }
    }
}
