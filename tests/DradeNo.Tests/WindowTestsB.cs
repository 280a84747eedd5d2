using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using MAPILab.SharePoint.Statistics.Administration;
using MAPILab.SharePoint.Statistics.Reports.Helpers;
using Xunit;
using static DradeNo.Tests.Farm;
using static DradeNo.Tests.MainWindow;

namespace DradeNo.Tests
{
    /// <summary>
    /// MainForm's jobs on the web.config, missings, data collection, installation check, report
    /// and custom reports tabs, clicked in-process on a fresh sample farm under Xvfb.
    /// </summary>
    public class WindowTestsB
    {
        /// <summary>
        /// Tab indices passed to MainWindow, which selects that tab before the test body runs, so
        /// each value must match the tab's position on MainForm.
        /// </summary>
        const int WebConfigTab = 4, MissingsTab = 5, DeploymentTab = 6, InstallTab = 7, ReportTab = 8, CustomReportsTab = 9;
        /// <summary>
        /// Names of the missing-features, missing-web-parts and data collection checked lists,
        /// looked up by Listed, Check, Shown and the tests.
        /// </summary>
        const string Features = "missingFeauteresChkLstBx", WebParts = "missingWebpartsChkLstBx", SiteList = "sitesAndFeatureChkBxLst";

        [Fact]
        public void WebConfigDeployWritesTheModificationsToTheFarmAndTheWebConfigs() => Run(WebConfigTab, (farm, w) =>
        {
            // The fresh farm holds none of the add-on's modifications, so everything found after
            // the click comes from the deploy button.
            Assert.Empty(Modifications(farm));
            w.ClickAndWait("DeployWebConfMods");
            var mods = Modifications(farm);
            // Content is true for modifications of the web service with an empty name, so these
            // two checks require the deploy to cover both that service and another.
            Assert.Contains(mods, m => m.Content);
            Assert.Contains(mods, m => !m.Content);
            // Each modification must be a node in every web.config of its service's web
            // applications, read from disk after the click.
            Assert.All(mods, m => Assert.True(HasNode(m.WebConfig, m.XPath), m.WebConfig + ": " + m.XPath));
            // Both sides are sorted tuples, compared by Content and then XPath, so the grid may
            // list its rows in any order.
            Assert.Equal(mods.Select(m => (m.Content, m.XPath)).OrderBy(m => m), GridMods(w).OrderBy(m => m));
        });

        [Fact]
        public void WebConfigRetractRemovesEveryModification() => Run(WebConfigTab, (farm, w) =>
        {
            // Deploy, the arrange step, put the modifications in place before MainForm opened, so
            // the grid loaded at startup already shows them.
            var deployed = Modifications(farm);
            Assert.Equal(deployed.Count, GridMods(w).Count);
            // Retract must clear the farm's list, the grid and the files on disk, which the three
            // checks below test one after another.
            w.ClickAndWait("retractWebConfMods");
            Assert.Empty(Modifications(farm));
            Assert.Empty(GridMods(w));
            Assert.All(deployed, m => Assert.False(HasNode(m.WebConfig, m.XPath), m.WebConfig + ": " + m.XPath));

            // A web.config that is not well-formed fails the retraction, and the window says so.
            File.WriteAllText(deployed[0].WebConfig, "<configuration>");
            // The truncated file cannot be parsed, and the first message returned by the click
            // must be the retraction error.
            Assert.StartsWith("There was an error while retracting web.config modifications.", w.ClickAndWait("retractWebConfMods", 1)[0]);
        }, Deploy);

        [Fact]
        public void WebConfigRetractSelectedRemovesOnlyTheSelectedRows() => Run(WebConfigTab, (farm, w) =>
        {
            var deployed = Modifications(farm);
            // Only the rows selected by this test count, so any selection left from loading is
            // cleared first.
            var grid = w.Get<DataGridView>("webConfigModifications");
            grid.ClearSelection();
            // Two rows of the content web service are picked; the assertion after it ensures that
            // at least two exist.
            var picked = grid.Rows.Cast<DataGridViewRow>().Where(r => Cell(r, CommonStrings.WebModTblWebService) == CommonStrings.WebModContent).Take(2).ToList();
            Assert.Equal(2, picked.Count);
            picked.ForEach(r => r.Selected = true);
            // Each key is built as path plus slash plus name, the same shape as the XPath in
            // Modifications, so it can be matched against the farm's entries.
            var gone = picked.Select(r => Cell(r, CommonStrings.WebModTblPath) + "/" + Cell(r, CommonStrings.WebModTblName)).ToList();
            w.ClickAndWait("retractSelected");
            var left = Modifications(farm);
            // Exactly two entries leave the farm, so each picked row must stand for a single farm
            // entry.
            Assert.Equal(deployed.Count - 2, left.Count);
            Assert.Equal(left.Select(m => (m.Content, m.XPath)).OrderBy(m => m), GridMods(w).OrderBy(m => m));
            foreach (var m in deployed)
            {
                // A deployed entry should be gone only if it belongs to the content service and
                // its XPath was one of the two picked; every other entry must stay both in the
                // farm and in its file.
                bool removed = m.Content && gone.Contains(m.XPath);
                Assert.Equal(!removed, left.Any(l => l.Content == m.Content && l.XPath == m.XPath));
                Assert.Equal(!removed, HasNode(m.WebConfig, m.XPath));
            }
        }, Deploy);

        [Fact]
        public void WebConfigManualApplyWritesTheEntriesIntoTheSelectedWebConfig() => Run(WebConfigTab, (farm, w) =>
        {
            // The portal web.config is the one the test selects; the ca web.config is the control,
            // which the apply must not touch.
            string portal = farm.PathOf("wwwroot", "portal", "web.config"), ca = farm.PathOf("wwwroot", "ca", "web.config");
            string portalBefore = File.ReadAllText(portal), caBefore = File.ReadAllText(ca);
            // At least one entry is missing from the portal beforehand, so the apply has something
            // to write.
            Assert.Contains(MLInstallationVars.webConfigModifications2013, x => !HasNode(portal, x));
            var grid = ManualGrid(w, portal);
            w.ClickAndWait("manualWcApply");
            Assert.All(MLInstallationVars.webConfigModifications2013, x => Assert.True(HasNode(portal, x), x));
            Assert.Equal(caBefore, File.ReadAllText(ca));
            // Apply must leave exactly one other file in the portal folder, the backup; Single
            // fails on zero or on several.
            var backup = Directory.GetFiles(Path.GetDirectoryName(portal)).Single(f => f != portal);
            // The backup must hold the portal web.config as it was before the apply.
            Assert.Equal(portalBefore, File.ReadAllText(backup));
            AssertStatuses(grid, portal, ca);
        });

        [Fact]
        public void WebConfigManualRemoveTakesTheEntriesOutOfTheSelectedWebConfig() => Run(WebConfigTab, (farm, w) =>
        {
            string portal = farm.PathOf("wwwroot", "portal", "web.config"), ca = farm.PathOf("wwwroot", "ca", "web.config");
            // After Deploy, both web.configs hold every entry; only the portal row is selected for
            // removal.
            var grid = ManualGrid(w, portal);
            w.ClickAndWait("ManualWcRemove");
            Assert.All(MLInstallationVars.webConfigModifications2013, x => Assert.False(HasNode(portal, x), x));
            // The ca web.config keeps all entries, showing the remove touched only the selected
            // row.
            Assert.All(MLInstallationVars.webConfigModifications2013, x => Assert.True(HasNode(ca, x), x));
            AssertStatuses(grid, portal, ca);
        }, Deploy);

        [Fact]
        public void MissingsAnalyzeListsFeaturesAndWebPartsWithoutDefinition() => Run(MissingsTab, (farm, w) =>
        {
            // Analyze fills both checked lists from the content database.
            w.ClickAndWait("analyze");
            Assert.NotEmpty(MissingFeatures(farm));
            Assert.NotEmpty(MissingWebParts(farm));
            // MissingFeatures, MissingWebParts and Listed all return sorted ids, so plain sequence
            // equality checks the lists' contents regardless of display order.
            Assert.Equal(MissingFeatures(farm), Listed(w, Features));
            Assert.Equal(MissingWebParts(farm), Listed(w, WebParts));
        });

        [Fact]
        public void MissingsRemoveDeletesTheCheckedRowsFromTheContentDatabase() => Run(MissingsTab, (farm, w) =>
        {
            // Each query reads one id column, which Ids parses and sorts.
            const string featureRows = "SELECT [FeatureId] FROM [dbo].[Features]", webPartRows = "SELECT [tp_WebPartTypeId] FROM [dbo].[AllWebParts]";
            var features = MissingFeatures(farm);
            var webParts = MissingWebParts(farm);
            // The full id lists are taken before the click so the removal can be shown to delete
            // only the checked id.
            var featuresBefore = Ids(farm, featureRows);
            var webPartsBefore = Ids(farm, webPartRows);
            w.ClickAndWait("analyze");
            // The first, smallest missing id of each kind is checked; with sorted lists, Skip(1)
            // below is the rest.
            Check(w, Features, features[0]);
            Check(w, WebParts, webParts[0]);
            w.ClickAndWait("removeMissingFeauteres");
            w.ClickAndWait("removeMissingWebparts");
            // Every row with the checked feature id must be gone and every other row must stay.
            Assert.Equal(featuresBefore.Where(g => g != features[0]), Ids(farm, featureRows));
            Assert.Equal(webPartsBefore.Where(g => g != webParts[0]), Ids(farm, webPartRows));
            // After removal the window reloads its lists, which must now omit the removed ids.
            Assert.Equal(features.Skip(1), Listed(w, Features));
            Assert.Equal(webParts.Skip(1), Listed(w, WebParts));
        });

        [Fact]
        public void MissingsRemoveReportsARemovalThatFails() => Run(MissingsTab, (farm, w) =>
        {
            w.ClickAndWait("analyze");
            Check(w, Features, MissingFeatures(farm)[0]);
            Check(w, WebParts, MissingWebParts(farm)[0]);
            // Dropping the tables after analyzing makes both the removal and the reload that
            // follows it fail.
            farm.Sql("WSS_Content", "DROP TABLE [dbo].[Features]");
            farm.Sql("WSS_Content", "DROP TABLE [dbo].[AllWebParts]");
            // The removal's error, then the reload's.
            Assert.StartsWith("There was an error while removing missing features.", w.ClickAndWait("removeMissingFeauteres", 2)[0]);
            Assert.StartsWith("There was an error while removing missing web parts.", w.ClickAndWait("removeMissingWebparts", 2)[0]);
        });

        [Fact]
        public void DataCollectionListsEverySiteWithItsFeatureState() => Run(DeploymentTab, (farm, w) =>
        {
            // The sample farm must have sites both with and without the feature, or the comparison
            // would not tell checked from unchecked.
            var expected = SiteStates(farm);
            Assert.Contains(true, expected.Values);
            Assert.Contains(false, expected.Values);
            // Each site's check mark must equal whether the feature is active, per SiteStates.
            Assert.Equal(expected.OrderBy(s => s.Key), Shown(w).OrderBy(s => s.Key));
        });

        [Fact]
        public void DataCollectionFilterShowsOnlyTheMatchingSites() => Run(DeploymentTab, (farm, w) =>
        {
            // Answer handles the next DeploymentFilter dialog; the filter is typed in capitals
            // while the expected list below is matched ignoring case.
            w.Answer<DeploymentFilter>(d => { Find<TextBox>(d, "filterTxt").Text = "SITES/"; Find<Button>(d, "okBtn").PerformClick(); });
            w.ClickAndWait("filterSitesBtn");
            var all = SiteStates(farm);
            // The expected result is every site whose URL contains the filter text, in any case,
            // sorted by URL.
            var matching = all.Where(s => s.Key.IndexOf("sites/", StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(s => s.Key).ToList();
            Assert.NotEmpty(matching);
            // The filter must leave some sites out, so an unfiltered list would fail.
            Assert.NotEqual(all.Count, matching.Count);
            Assert.Equal(matching, Shown(w).OrderBy(s => s.Key));
        });

        [Fact]
        public void DataCollectionApplySwitchesTheFeatureAndMarksALockedSite() => Run(DeploymentTab, (farm, w) =>
        {
            var before = SiteStates(farm);
            // The sample farm holds exactly one locked site; its XML is kept to show the apply
            // left it untouched.
            var locked = Objects(farm.Xml(), "SPSiteData").Single(s => (bool?)s.Element("m_Locked") == true);
            string lockedUrl = (string)locked.Attribute("Name");
            // on is a site with the feature and off one without it; off cannot be the locked site,
            // so both can be switched.
            string on = before.Keys.First(u => before[u]), off = before.Keys.First(u => !before[u] && u != lockedUrl);
            var list = w.Get<CheckedListBox>(SiteList);
            foreach (var url in new[] { on, off, lockedUrl })
            {
                // A check mark asks for the feature, so on is unchecked to turn it off, while off
                // and the locked site are checked to turn it on.
                list.SetItemChecked(list.Items.Cast<SiteFeatureStatus>().ToList().FindIndex(s => s.Url == url), url != on);
            }
            w.ClickAndWait("applyFeatures");
            var after = SiteStates(farm);
            // Exactly on and off flip state; the locked site stays as it was.
            Assert.Equal(before.Select(s => new KeyValuePair<string, bool>(s.Key, s.Key == on || s.Key == off ? !s.Value : s.Value)).OrderBy(s => s.Key), after.OrderBy(s => s.Key));
            // The locked site's farm.xml object must be unchanged, attribute for attribute.
            Assert.Equal(locked.ToString(), Objects(farm.Xml(), "SPSiteData").Single(s => (string)s.Attribute("Name") == lockedUrl).ToString());
            Assert.Equal(after.OrderBy(s => s.Key), Shown(w).OrderBy(s => s.Key));
            // Only the locked site's list text carries the "(Unauthorized)" mark after the apply.
            Assert.All(w.Get<CheckedListBox>(SiteList).Items.Cast<SiteFeatureStatus>(), s => Assert.Equal(s.Url == lockedUrl, s.ToString().Contains("(Unauthorized)")));
        });

        [Fact]
        public void DataCollectionApplyReportsASiteThatCannotBeReadAndUnlocksTheTab() => Run(DeploymentTab, (farm, w) =>
        {
            var list = w.Get<CheckedListBox>(SiteList);
            // The first site with the feature is taken; unchecking it asks for deactivation.
            int index = list.Items.Cast<SiteFeatureStatus>().ToList().FindIndex(s => s.HasFeature);
            // Deleting the site's farm object means the apply cannot read that site.
            Microsoft.SharePoint.Administration.SPFarm.Local.GetObject(((SiteFeatureStatus)list.Items[index]).SiteId).Delete();
            list.SetItemChecked(index, false);
            Assert.StartsWith("There was an error while activating feature.", w.ClickAndWait("applyFeatures", 1)[0]);
            // After the error the apply button must be enabled again, so the tab is usable.
            Assert.True(w.Get<Button>("applyFeatures").Enabled);
        });

        [Fact]
        public void InstallationCheckPassesWhatTheFarmHasAndFailsTheRest() => Run(InstallTab, (farm, w) =>
        {
            // Each grid row becomes a main check, a detail, a web application and a pass flag.
            w.ClickAndWait("installationCheck");
            var rows = w.Get<DataGridView>("installationGrid").Rows.Cast<DataGridViewRow>().Select(r => new
            {
                Main = Cell(r, CommonStrings.InstallTblMain),
                Sub = Cell(r, CommonStrings.InstallTblSub),
                App = Cell(r, CommonStrings.InstallTblWebApp),
                Passed = Cell(r, CommonStrings.InstallTblStatus) == CommonStrings.InstallPass,
            }).ToList();
            // Web applications by name, mapped to their physical folder in the sample farm.
            var apps = farm.Xml().Root.Elements("Object").Where(o => ((string)o.Attribute("Type")).Contains("WebApplication,"))
                .ToDictionary(a => (string)a.Attribute("Name"), a => farm.PathOf(a.Descendants("m_Path").Single().Value));
            // Every file under the sample Windows folder, with slashes turned into backslashes, so
            // the EndsWith tests below see one kind of separator on any platform.
            var gac = Directory.GetFiles(farm.PathOf("Windows"), "*", SearchOption.AllDirectories).Select(f => f.Replace('/', '\\')).ToList();
            // For each main check, how to decide from the files on disk whether a detail should
            // pass; sub is the detail name and app the web application name.
            var checks = new Dictionary<string, Func<string, string, bool>>
            {
                { CommonStrings.InstallMapilabAssemblies, (sub, app) => gac.Any(f => f.EndsWith("\\" + sub)) },
                { CommonStrings.InstallDevexpressAssemblies, (sub, app) => gac.Any(f => f.EndsWith("\\" + sub)) },
                { CommonStrings.InstallWebConfig, (sub, app) => HasNode(Path.Combine(apps[app], "web.config"), sub) },
                { CommonStrings.InstallResources, (sub, app) => File.Exists(Path.Combine(apps[app], "App_GlobalResources", sub)) },
            };
            foreach (var check in checks)
            {
                // Rows with an empty detail are summary rows; Cell turns an empty cell into an
                // empty string.
                var details = rows.Where(r => r.Main == check.Key && r.Sub != "").ToList();
                // Because of the arrange step, each check needs at least one passing and one
                // failing detail.
                Assert.Contains(details, r => r.Passed);
                Assert.Contains(details, r => !r.Passed);
                // Each detail's status must agree with what the files on disk show, and the
                // message names the failing row.
                Assert.All(details, r => Assert.True(check.Value(r.Sub, r.App) == r.Passed, check.Key + " " + r.Sub + " " + r.App));
                // The summary row of each check fails, since at least one of its details fails.
                Assert.False(rows.Single(r => r.Main == check.Key && r.Sub == "").Passed);
            }
        }, farm =>
        {
            // A farm half set up: one add-on assembly gone, one resource and one web.config filled.
            File.Delete(Directory.GetFiles(farm.PathOf("Windows"), "MAPILab.SfenmeBex.Statistics.Reports.dll", SearchOption.AllDirectories).Single());
            // The resource folder is created first, as File.Copy does not create directories.
            Directory.CreateDirectory(farm.PathOf("wwwroot", "portal", "App_GlobalResources"));
            File.Copy(farm.PathOf("15", "MAPILab", "Resources", "mapilabweb.resx"), farm.PathOf("wwwroot", "portal", "App_GlobalResources", "mapilabweb.resx"));
            // Only the portal web.config is given the entries, so web.config details pass for it
            // and fail for the others.
            MLWebConfigManual.ApplyToWebConfig(farm.PathOf("wwwroot", "portal", "web.config"));
        });

        [Fact]
        public void ReportGeneratesTheCheckedPartsIntoTheChosenFile() => Run(ReportTab, (farm, w) =>
        {
            // Every part but the sites and missing ones is switched off.
            foreach (var box in new[] { "generalInfoChkBx", "timerJobsChkBx", "policiesChkBx", "webConfModsChkBx", "ulsLogsChkBx", "installationReportChkBx" })
            {
                w.Get<CheckBox>(box).Checked = false;
            }
            w.Get<CheckBox>("sitesChkBx").Checked = true;
            w.Get<CheckBox>("missingChkBx").Checked = true;
            string file = farm.PathOf("report.txt");
            // AnswerFile supplies the path to the save dialog the generate button opens.
            w.AnswerFile(file);
            // Generating shows a single message that names the chosen file.
            Assert.Contains(file, w.ClickAndWait("generateReport", 1).Single());
            var lines = File.ReadAllLines(file);
            foreach (var site in SiteStates(farm))
            {
                // Each site must appear in exactly one line whose cells, split on the bar and
                // trimmed, are its URL, its Enabled or Disabled state and an empty trailing cell.
                Assert.Single(lines, l => l.Split('|').Select(c => c.Trim()).SequenceEqual(new[] { site.Key, site.Value ? CommonStrings.Enabled : CommonStrings.Disabled, "" }));
            }
            // Each missing feature and web part id must appear somewhere in the report.
            Assert.All(MissingFeatures(farm).Concat(MissingWebParts(farm)), id => Assert.Contains(lines, l => l.Contains(id.ToString())));
            // No title from farm.xml appears, showing that the unchecked parts were left out.
            Assert.All(farm.Xml().Descendants("m_Title").Select(t => t.Value), title => Assert.DoesNotContain(lines, l => l.Contains(title)));
        });

        [Fact]
        public void CustomReportsNewAddsTheDefinitionEnteredInTheEditor() => Run(CustomReportsTab, (farm, w) =>
        {
            var before = Definitions(farm);
            // The editor receives this XML; Code, Category, Title and Query are the parts the
            // other tests also read back.
            string xml = "<ReportDefinition Code=\"CR_NEW\" Category=\"Users\"><Title>New report</Title><Description>d</Description><Query>SELECT 1</Query></ReportDefinition>";
            w.Answer<CustomReportEdit>(d => { Find<TextBox>(d, "xmlTxt").Text = xml; Find<Button>(d, "okBtn").PerformClick(); });
            w.ClickAndWait("NewCustomReportBtn");
            var after = Definitions(farm);
            // Existing definitions stay in order and the new one is appended after them.
            Assert.Equal(before, after.Take(before.Count));
            Assert.Equal(before.Count + 1, after.Count);
            // DeepEquals compares elements and attributes, so whitespace or formatting changes in
            // the saved string do not matter.
            Assert.True(XNode.DeepEquals(XElement.Parse(xml), XElement.Parse(after.Last())));
            Assert.Equal(Codes(after), GridCodes(w));
        });

        [Fact]
        public void CustomReportsEditChangesCodeTitleAndCategoryOfTheSelectedReport() => Run(CustomReportsTab, (farm, w) =>
        {
            // Definitions are parsed so single attributes and elements can be compared.
            var before = Definitions(farm).Select(XElement.Parse).ToList();
            // The second row is edited, so the first can be checked as unchanged.
            SelectReport(w, 1);
            string shownCode = null;
            // The simple editor must show the current code, captured before it is overwritten;
            // code, title and category are changed and OK is clicked.
            w.Answer<CRSimpleEditForm>(d =>
            {
                shownCode = Find<TextBox>(d, "codeTxt").Text;
                Find<TextBox>(d, "codeTxt").Text = "CR_EDITED";
                Find<TextBox>(d, "titleTxt").Text = "Edited title";
                // The category is chosen as an enum value and must be saved as its name.
                Find<ComboBox>(d, "categoryCmbBx").SelectedItem = MLReportCategory.Performance;
                Find<Button>(d, "okBtn").PerformClick();
            });
            w.ClickAndWait("EditCustomReportBtn");
            var after = Definitions(farm).Select(XElement.Parse).ToList();
            Assert.Equal((string)before[1].Attribute("Code"), shownCode);
            Assert.Equal("CR_EDITED", (string)after[1].Attribute("Code"));
            Assert.Equal("Performance", (string)after[1].Attribute("Category"));
            Assert.Equal("Edited title", (string)after[1].Element("Title"));
            // The simple editor must keep the query as it was.
            Assert.Equal((string)before[1].Element("Query"), (string)after[1].Element("Query"));
            Assert.True(XNode.DeepEquals(before[0], after[0]));
            // The grid reloads, so its codes follow the stored definitions, including the new one.
            Assert.Equal(Codes(Definitions(farm)), GridCodes(w));
        });

        [Fact]
        public void CustomReportsFullEditReplacesTheSelectedDefinition() => Run(CustomReportsTab, (farm, w) =>
        {
            // A query different from the stored one, so the replacement can be seen.
            const string query = "SELECT COUNT(*) FROM [dbo].[Hits]";
            var before = Definitions(farm);
            SelectReport(w, 0);
            XElement shown = null;
            w.Answer<CustomReportEdit>(d =>
            {
                var box = Find<TextBox>(d, "xmlTxt");
                // The editor's text is parsed to check below that it showed the stored definition;
                // a copy with only the query changed is typed back.
                shown = XElement.Parse(box.Text);
                var changed = new XElement(shown);
                changed.Element("Query").Value = query;
                box.Text = changed.ToString();
                Find<Button>(d, "okBtn").PerformClick();
            });
            // button2 opens the full XML editor for the selected report.
            w.ClickAndWait("button2");
            var after = Definitions(farm);
            var expected = XElement.Parse(before[0]);
            Assert.True(XNode.DeepEquals(expected, shown));
            expected.Element("Query").Value = query;
            // The stored definition equals the original apart from the new query; the saved string
            // is the failure message.
            Assert.True(XNode.DeepEquals(expected, XElement.Parse(after[0])), after[0]);
            // Every other definition stays as it was.
            Assert.Equal(before.Skip(1), after.Skip(1));
        });

        [Fact]
        public void CustomReportsRemoveDeletesTheSelectedReport() => Run(CustomReportsTab, (farm, w) =>
        {
            var before = Definitions(farm);
            SelectReport(w, 0);
            w.ClickAndWait("RemoveCustomReportBtn");
            // Removing the first row drops the first definition and keeps the rest in order.
            Assert.Equal(before.Skip(1), Definitions(farm));
            Assert.Equal(Codes(before.Skip(1)), GridCodes(w));
        });

        [Fact]
        public void CustomReportsExportWritesEveryDefinitionToTheChosenFile() => Run(CustomReportsTab, (farm, w) =>
        {
            string file = farm.PathOf("reports.xml");
            w.AnswerFile(file);
            // The single message after export names the chosen file.
            Assert.Contains(file, w.ClickAndWait("ExportCustomReportsBtn", 1).Single());
            Assert.NotEmpty(Definitions(farm));
            // The file's root holds one element per definition, whose text is the definition's XML
            // string, in the stored order.
            Assert.Equal(Definitions(farm), XElement.Parse(File.ReadAllText(file)).Elements().Select(e => e.Value));
        });

        [Fact]
        public void CustomReportsImportAddsTheValidDefinitionsOfTheChosenFile() => Run(CustomReportsTab, (farm, w) =>
        {
            var before = Definitions(farm);
            string valid = "<ReportDefinition Code=\"CR_IMPORTED\" Category=\"Visits\"><Title>Imported</Title><Description /><Query>SELECT 2</Query></ReportDefinition>";
            string file = farm.PathOf("import.xml");
            // The import file has the export layout, with one valid definition and one element
            // that is not a report definition.
            File.WriteAllText(file, new XElement("CustomReports", new XElement("CustomReport", valid), new XElement("CustomReport", "<NotAReport />")).ToString());
            w.AnswerFile(file);
            w.ClickAndWait("ImportCustomReportsBtn", 1);
            // Only the valid definition is appended, stored verbatim; the other is skipped.
            Assert.Equal(before.Concat(new[] { valid }), Definitions(farm));
            Assert.Equal(Codes(Definitions(farm)), GridCodes(w));
        });

        [Fact]
        public void CustomReportsRefreshShowsReportsAddedMeanwhile() => Run(CustomReportsTab, (farm, w) =>
        {
            // The definition is added straight to the farm configuration, outside MainForm.
            MLConfig.Local.CustomReports.Add("<ReportDefinition Code=\"CR_OTHER\" Category=\"Custom\"><Title>Other</Title><Description /><Query>SELECT 3</Query></ReportDefinition>");
            MLConfig.Local.Update();
            // The grid is stale until refreshed.
            Assert.NotEqual(Codes(Definitions(farm)), GridCodes(w));
            w.ClickAndWait("CustomReportsRefreshBtn");
            Assert.Equal(Codes(Definitions(farm)), GridCodes(w));
        });

        /// <summary>A fresh farm, prepared by arrange, and MainForm on it with the tab selected and no message shown.</summary>
        static void Run(int tab, Action<Farm, MainWindow> test, Action<Farm> arrange = null)
        {
            // MainWindow sets up the farm with arrange, opens MainForm on the tab and is disposed
            // once the test body ends.
            using (var w = new MainWindow(arrange, tab))
            {
                // Any message from startup fails the test before the body runs; the message lists
                // them.
                Assert.True(w.Messages.Count == 0, "Messages: " + string.Join(" / ", w.Messages));
                test(w.Farm, w);
            }
        }

        static void Deploy(Farm farm)
        {
            // Used as an arrange step so tests start with every modification in place.
            MLWebModificationsInfo.DeployAllWebModifications();
            Assert.NotEmpty(Modifications(farm));
            // Checks the deploy reached the files before MainForm opens.
            Assert.All(Modifications(farm), m => Assert.True(HasNode(m.WebConfig, m.XPath)));
        }

        /// <summary>The add-on's web.config modifications in farm.xml, once per web.config of their service.</summary>
        static List<(bool Content, string XPath, string WebConfig)> Modifications(Farm farm)
        {
            // Each modification owned by the add-on is paired with every web application whose
            // Parent is the modification's service.
            var xml = farm.Xml();
            return (from service in Objects(xml, "SPWebService")
                    from m in service.Elements("m_WebConfigModifications").Elements("Item")
                    where (string)m.Element("m_Owner") == MLWebModificationsInfo.owner
                    from app in xml.Root.Elements("Object")
                    where (string)app.Attribute("Parent") == (string)service.Attribute("Id") && ((string)app.Attribute("Type")).Contains("WebApplication,")
                    from path in app.Descendants("m_Path")
                    select ((string)service.Attribute("Name") == "", m.Element("m_Path").Value + "/" + m.Element("m_Name").Value, farm.PathOf(path.Value, "web.config"))).ToList();
        }

        /// <summary>
        /// The same Content and XPath pair as Modifications, read from the grid's rows, so both can
        /// be compared.
        /// </summary>
        static List<(bool, string)> GridMods(MainWindow w)
        {
            return w.Get<DataGridView>("webConfigModifications").Rows.Cast<DataGridViewRow>()
                .Select(r => (Cell(r, CommonStrings.WebModTblWebService) == CommonStrings.WebModContent, Cell(r, CommonStrings.WebModTblPath) + "/" + Cell(r, CommonStrings.WebModTblName))).ToList();
        }

        /// <summary>Switches to the manual mode and selects the row of the web.config.</summary>
        static DataGridView ManualGrid(MainWindow w, string path)
        {
            // The manual grid is filled when manual mode is selected; Settle waits before it is
            // read.
            w.Get<RadioButton>("manualWcRb").Checked = true;
            w.Settle();
            var grid = w.Get<DataGridView>("manualWebConfigGrid");
            grid.ClearSelection();
            // Row paths are made full paths so they compare with the path from the farm; Single
            // fails unless exactly one row matches.
            grid.Rows.Cast<DataGridViewRow>().Single(r => Path.GetFullPath(Cell(r, "Path")) == path).Selected = true;
            return grid;
        }

        /// <summary>Each web.config is listed; its status says whether it holds every entry.</summary>
        static void AssertStatuses(DataGridView grid, params string[] paths)
        {
            // The grid lists exactly the given web.configs, in any order.
            Assert.Equal(paths.OrderBy(p => p), grid.Rows.Cast<DataGridViewRow>().Select(r => Path.GetFullPath(Cell(r, "Path"))).OrderBy(p => p));
            foreach (DataGridViewRow row in grid.Rows)
            {
                bool complete = MLInstallationVars.webConfigModifications2013.All(x => HasNode(Path.GetFullPath(Cell(row, "Path")), x));
                // Status is compared with the bool's text, True or False, ignoring case.
                Assert.Equal(complete.ToString(), Cell(row, "Status"), StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// The file is loaded again on every call, so each check sees what is on disk now.
        /// </summary>
        static bool HasNode(string webConfig, string xpath)
        {
            var doc = new XmlDocument();
            doc.Load(webConfig);
            return doc.SelectSingleNode(xpath) != null;
        }

        /// <summary>
        /// Convert.ToString turns a null cell value into an empty string, which summary rows rely
        /// on.
        /// </summary>
        static string Cell(DataGridViewRow row, string column) => Convert.ToString(row.Cells[column].Value);

        /// <summary>Ids of the features activated in WSS_Content that no feature definition of the farm has.</summary>
        static List<Guid> MissingFeatures(Farm farm)
        {
            // Ids of every feature definition in the farm.
            var defined = Objects(farm.Xml(), "SPFeatureDefinition").Select(d => Guid.Parse((string)d.Attribute("Id")));
            // Except drops duplicates and keeps the sorted order Ids gives, so the result is
            // sorted.
            return Ids(farm, "SELECT [FeatureId] FROM [dbo].[Features]").Except(defined).ToList();
        }

        /// <summary>Type ids of the web parts in WSS_Content whose type cannot be loaded.</summary>
        static List<Guid> MissingWebParts(Farm farm)
        {
            // A web part is missing when its class and assembly name cannot be resolved; passing
            // false makes Type.GetType return null instead of throwing.
            return farm.Sql("WSS_Content", "SELECT [tp_WebPartTypeId], [tp_Class], [tp_Assembly] FROM [dbo].[AllWebParts]")
                .Where(r => Type.GetType(r["tp_Class"] + ", " + r["tp_Assembly"], false) == null).Select(r => Guid.Parse(r["tp_WebPartTypeId"])).Distinct().OrderBy(g => g).ToList();
        }

        /// <summary>
        /// Only the first column of each row is read, parsed as a Guid and sorted.
        /// </summary>
        static List<Guid> Ids(Farm farm, string sql) => farm.Sql("WSS_Content", sql).Select(r => Guid.Parse(r.Values.First())).OrderBy(g => g).ToList();

        static List<Guid> Listed(MainWindow w, string list)
        {
            // An item is either a feature reference or a web part reference; any other item fails
            // the cast.
            return w.Get<CheckedListBox>(list).Items.Cast<object>()
                .Select(i => i is CheckedListItemFeatureReference f ? f.featureReference.m_id : ((CheckedListItemWebPartReference)i).webPartReference.m_id).OrderBy(g => g).ToList();
        }

        /// <summary>
        /// Checks the list entry whose position Listed gives for the id.
        /// </summary>
        static void Check(MainWindow w, string list, Guid id) => w.Get<CheckedListBox>(list).SetItemChecked(Listed(w, list).IndexOf(id), true);

        /// <summary>Each site collection's URL and whether the add-on's site feature for its UI version is active.</summary>
        static Dictionary<string, bool> SiteStates(Farm farm)
        {
            var xml = farm.Xml();
            // Feature definition ids by name; ToDictionary throws on a repeated name.
            var definitions = Objects(xml, "SPFeatureDefinition").ToDictionary(d => (string)d.Attribute("Name"), d => (string)d.Attribute("Id"));
            return Objects(xml, "SPSiteData").ToDictionary(s => (string)s.Attribute("Name"), s =>
                s.Descendants("Item").Any(i => i.Value == definitions[(int)s.Element("m_UIVersion") <= 4 ? "MLStatSite14" : "MLStatSite"]));
        }

        /// <summary>The data collection list: each site's URL and whether it is checked.</summary>
        static List<KeyValuePair<string, bool>> Shown(MainWindow w)
        {
            var list = w.Get<CheckedListBox>(SiteList);
            // Pairs each item's URL with its check mark, by index.
            return list.Items.Cast<SiteFeatureStatus>().Select((s, i) => new KeyValuePair<string, bool>(s.Url, list.GetItemChecked(i))).ToList();
        }

        /// <summary>
        /// The farm holds a single MLConfig; each Item's text is one definition's XML string, in
        /// stored order.
        /// </summary>
        static List<string> Definitions(Farm farm) => Objects(farm.Xml(), "MLConfig").Single().Element("m_CustomReports").Elements("Item").Select(i => i.Value).ToList();

        /// <summary>
        /// Each definition's Code attribute, in the same order as the input.
        /// </summary>
        static List<string> Codes(IEnumerable<string> reports) => reports.Select(r => (string)XElement.Parse(r).Attribute("Code")).ToList();

        /// <summary>
        /// The grid's Code column, in display order.
        /// </summary>
        static List<string> GridCodes(MainWindow w) => w.Get<DataGridView>("customReportsGrid").Rows.Cast<DataGridViewRow>().Select(r => Cell(r, "Code")).ToList();

        static void SelectReport(MainWindow w, int index)
        {
            var grid = w.Get<DataGridView>("customReportsGrid");
            // Only the chosen row stays selected, so the button acts on that report alone.
            grid.ClearSelection();
            grid.Rows[index].Selected = true;
        }
    }
}
