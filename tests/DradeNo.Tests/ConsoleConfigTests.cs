/*
 * Checks that -config save and -config load round-trip the configuration. The test saves, changes
 * the farm, loads an edited copy that also holds an unknown policy, checks that the values come
 * back, then saves again and compares. Comparable removes the filter-rule details that change on
 * every load, and Config finds the MLConfig object by its type prefix.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DradeNo.Tests
{
    /// <summary>-config save and -config load.</summary>
    public class ConsoleConfigTests
    {
        [Fact]
        public void ConfigLoadBringsTheSavedConfigurationBack()
        {
            using (var farm = new Farm())
            {
                // Three files: the first save, the file to load, and a second save for comparison.
                string saved = farm.PathOf("config.xml"), again = farm.PathOf("again.xml"), load = farm.PathOf("load.xml");
                farm.Run("-config", "save", saved);
                var config = Config(farm);
                var file = XDocument.Load(saved).Root;
                string cacheLimit = config.Element("m_Policies").Element("cacheLimit").Value;
                var reports = config.Element("m_CustomReports").Elements().Select(e => e.Value).ToList();
                // The Policies element holds XML as text, so it is parsed and the Policy named
                // cacheLimit is looked up.
                Assert.Equal(cacheLimit, XElement.Parse(file.Element("Policies").Value).Elements().Single(p => (string)p.Attribute("name") == "cacheLimit").Value);
                Assert.Equal(reports, file.Element("CustomReports").Elements().Select(e => e.Value));
                // The sample farm has no keys, so the saved Keys element is empty.
                Assert.Empty(file.Element("Keys").Elements());

                farm.Edit("farm.xml", text =>
                {
                    var xml = XDocument.Parse(text);
                    var changed = Config(xml);
                    // Changing cacheLimit and clearing the reports means only the load can bring
                    // them back.
                    changed.Element("m_Policies").Element("cacheLimit").Value = (int.Parse(cacheLimit) + 1).ToString();
                    changed.Element("m_CustomReports").RemoveNodes();
                    return xml.ToString();
                });
                // A policy that this version does not have is skipped.
                var policies = XElement.Parse(file.Element("Policies").Value);
                policies.Add(new XElement("Policy", new XAttribute("name", "noSuchPolicy"), "1"));
                file.Element("Policies").Value = policies.ToString();
                file.Save(load);
                farm.Run("-config", "load", load);
                config = Config(farm);
                Assert.Equal(cacheLimit, config.Element("m_Policies").Element("cacheLimit").Value);
                Assert.Equal(reports, config.Element("m_CustomReports").Elements().Select(e => e.Value));

                farm.Run("-config", "save", again);
                // After the load, a second save must equal the first, apart from the filter
                // details that Comparable removes.
                Assert.Equal(Comparable(saved), Comparable(again));
            }
        }

        /// <summary>The saved file without who changed the filter rules and when (loading records itself there).</summary>
        static string Comparable(string path)
        {
            var root = XDocument.Load(path).Root;
            var filters = root.Element("FiltersXml");
            // Keeps only the Rule elements of FiltersXml, concatenated, and drops everything else
            // around them.
            filters.Value = string.Concat(XElement.Parse(filters.Value).Descendants("Rule"));
            return root.ToString();
        }

        static XElement Config(Farm farm)
        {
            return Config(XDocument.Load(farm.PathOf("farm.xml")));
        }

        static XElement Config(XDocument xml)
        {
            // The type name is followed by a comma and the assembly, so the prefix match ignores
            // the assembly part.
            return xml.Root.Elements("Object").Single(o => ((string)o.Attribute("Type")).StartsWith("MAPILab.SharePoint.Statistics.Administration.MLConfig,"));
        }
    }
}
