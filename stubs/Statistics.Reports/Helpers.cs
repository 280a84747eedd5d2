// Stand-in for the analytics add-on's custom report definitions and their XML form.
using System;
using System.Xml.Linq;

namespace MAPILab.SharePoint.Statistics.Reports.Helpers
{
    /// <summary>The report group a custom report is listed under.</summary>
    public enum MLReportCategory
    {
        Visits,
        Documents,
        ListItems,
        Searches,
        Users,
        Performance,
        Custom
    }

    /// <summary>A custom report: its code (unique among the custom reports), title, category and the query that fills it.</summary>
    public class MLReportDefinition
    {
        public string ReportCode { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public MLReportCategory Category { get; set; } = MLReportCategory.Custom;

        /// <summary>The SELECT statement run against the statistics database.</summary>
        public string Query { get; set; }
    }

    /// <summary>
    /// Converts report definitions to and from their XML form:
    /// &lt;ReportDefinition Code=".." Category=".."&gt;&lt;Title/&gt;&lt;Description/&gt;&lt;Query/&gt;&lt;/ReportDefinition&gt;.
    /// </summary>
    public static class MLReportGenerator
    {
        public static string GetXmlForReportDefinition(MLReportDefinition definition)
        {
            return new XElement("ReportDefinition",
                new XAttribute("Code", definition.ReportCode ?? string.Empty),
                new XAttribute("Category", definition.Category),
                new XElement("Title", definition.Title ?? string.Empty),
                new XElement("Description", definition.Description ?? string.Empty),
                new XElement("Query", definition.Query ?? string.Empty)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Throws when the text is not a report definition with a code.</summary>
        public static MLReportDefinition GetReportDefinitionFromXml(string xml)
        {
            XElement root = XElement.Parse(xml);
            string code = (string)root.Attribute("Code");
            if (root.Name != "ReportDefinition" || string.IsNullOrWhiteSpace(code))
            {
                throw new FormatException("The text is not a report definition.");
            }
            string category = (string)root.Attribute("Category");
            return new MLReportDefinition
            {
                ReportCode = code,
                Title = (string)root.Element("Title"),
                Description = (string)root.Element("Description"),
                Category = category == null ? MLReportCategory.Custom : (MLReportCategory)Enum.Parse(typeof(MLReportCategory), category, true),
                Query = (string)root.Element("Query"),
            };
        }
    }
}
