// Stand-in for the analytics add-on's common helpers: custom report definitions, feature ids and SQL sessions.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace MAPILab.SharePoint.Statistics.Common
{
    /// <summary>The custom report definitions (report definition XML strings).</summary>
    public class MLCustomXmlReports : List<string>
    {
        public MLCustomXmlReports()
        {
        }

        private MLCustomXmlReports(IEnumerable<string> reports) : base(reports)
        {
        }

        /// <summary>Adds a report; one with the same code (report codes are unique) is replaced in place.</summary>
        public new void Add(string report)
        {
            string code = CodeOf(report);
            int index = code == null ? -1 : FindIndex(xml => string.Equals(CodeOf(xml), code, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                base.Add(report);
            }
            else
            {
                this[index] = report;
            }
        }

        /// <summary>Removes the report whose definition carries that code (Code attribute of its root); false when there is none.</summary>
        public new bool Remove(string code)
        {
            int index = FindIndex(xml => string.Equals(CodeOf(xml), code, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        /// <summary>&lt;CustomReports&gt; with one &lt;CustomReport&gt; (the definition as text) per report.</summary>
        public string ToXmlString()
        {
            var xml = new StringBuilder("<CustomReports>");
            foreach (string report in this)
            {
                xml.Append("<CustomReport>").Append(SecurityElement.Escape(report)).Append("</CustomReport>");
            }
            return xml.Append("</CustomReports>").ToString();
        }

        public static MLCustomXmlReports FromXmlString(string xml)
        {
            return new MLCustomXmlReports(XElement.Parse(xml).Elements("CustomReport").Select(e => e.Value));
        }

        public static implicit operator string[](MLCustomXmlReports reports) => reports?.ToArray();

        private static string CodeOf(string xml)
        {
            try
            {
                return (string)XElement.Parse(xml).Attribute("Code");
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>The ids of the add-on's feature definitions.</summary>
    public static class MLFeaturesIDs
    {
        /// <summary>MLStatSite: statistics for a site collection.</summary>
        public static readonly Guid Site15 = new Guid("b257b1a7-b46c-4fab-845f-e3f1162c6aac");

        internal static readonly Guid CentralAdministration = new Guid("3a3c95c2-349d-4aa5-85bc-e76c72f88074");
        internal static readonly Guid Farm = new Guid("7421ed49-f881-4188-aaca-216dd06f5cb2");
        internal static readonly Guid Solution = new Guid("e49dbaee-c002-4f14-aa07-de78277b29a9");

        /// <summary>The add-on's features (folders under SP_FARM_HOME/15/TEMPLATE/FEATURES).</summary>
        internal static readonly string[] Names =
        {
            "MLStatCentralAdministration", "MLStatSite", "MLStatSite14", "MLStatFarm", "MLStatTemplates", "MLRibbon", "MLCustomizableDashboard"
        };
    }

    /// <summary>An open connection that runs the commands given to it.</summary>
    public class MLSqlSession : IDisposable
    {
        private readonly SqlConnection connection;

        public MLSqlSession(string connectionString)
        {
            connection = new SqlConnection(connectionString);
            connection.Open();
        }

        public SqlDataReader ExecuteReader(SqlCommand command)
        {
            command.Connection = connection;
            return command.ExecuteReader();
        }

        public int ExecuteNonQuery(SqlCommand command)
        {
            command.Connection = connection;
            return command.ExecuteNonQuery();
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
