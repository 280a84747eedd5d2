/*
 * Reads the add-on's farm policies and its global data collection filters from MLConfig.Local and
 * turns them into lists and tables. The Report methods render those tables as text sections
 * through Helper.DataTableToFormattedString. ReportPoliciesInfo merges the three policy readers
 * into one table. GetOtherPolicies deliberately skips the two fields that the other two readers
 * cover, so no policy appears twice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using MAPILab.SharePoint.Statistics.Administration;
using MAPILab.SharePoint.Statistics.Administration.Policy;
using Microsoft.SharePoint.Administration;

namespace DradeNo
{
    /// <summary>
    /// Reads the add-on's farm policies and global data collection filters from MLConfig.Local.
    /// </summary>
    static class MLPoliciesInfo
    {
        public static List<string> GetBlockedReports()
        {
            string[] reports = MLConfig.Local.Policies.disabledReports;
            // An unset array gives an empty list, so callers never receive null.
            return reports == null ? new List<string>() : new List<string>(reports);
        }

        /// <summary>
        /// Each report security data type under its name from Additional.xml (its own display
        /// name when Additional.xml does not list its command), with whether it is on.
        /// </summary>
        public static Dictionary<string, bool> GetSecurityPolicies()
        {
            Dictionary<string, bool> result = new Dictionary<string, bool>();
            MLReportSecurityDataTypeCollection dataTypes = MLConfig.Local.Policies.reportSecurityDataTypeCollection;
            // A missing collection gives an empty dictionary, not an error.
            if (dataTypes == null)
            {
                return result;
            }
            Dictionary<string, string> names = MLAdditionalXmlHelper.GetPoliciesNames();
            foreach (MLReportSecurityDataType dataType in dataTypes)
            {
                string name;
                // A data type with no command, or with a command missing from Additional.xml,
                // falls back to its own DisplayName.
                if (dataType.Command == null || !names.TryGetValue(dataType.Command, out name))
                {
                    name = dataType.DisplayName;
                }
                // The indexer overwrites, so if two data types map to the same name, the later
                // one's value is kept.
                result[name] = dataType.Value;
            }
            return result;
        }

        /// <summary>
        /// The persisted policy fields other than the blocked reports and the security data types,
        /// one row each; array values are joined by "; ".
        /// </summary>
        public static DataTable GetOtherPolicies()
        {
            DataTable table = new DataTable("Policies");
            table.Columns.Add(CommonStrings.PoliciesTblName);
            table.Columns.Add(CommonStrings.PoliciesTblValue);
            MLPolicies policies = MLConfig.Local.Policies;
            // Policies are found by reflection over public instance fields, so a new persisted
            // field appears here without code changes.
            foreach (FieldInfo field in policies.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Only fields marked Persisted are shown. The blocked reports and the security
                // data types are left out because ReportPoliciesInfo adds them from their own
                // readers.
                if (field.GetCustomAttributes(typeof(PersistedAttribute), true).Length == 0
                    || field.Name == "disabledReports" || field.FieldType == typeof(MLReportSecurityDataTypeCollection))
                {
                    continue;
                }
                object value = field.GetValue(policies);
                Array array = value as Array;
                // Arrays are joined, so {"a", "b"} shows as "a; b"; a null value becomes an empty
                // string through Convert.ToString.
                table.Rows.Add(field.Name, array != null ? string.Join("; ", array.Cast<object>()) : Convert.ToString(value));
            }
            return table;
        }

        /// <summary>
        /// One row per rule of MLConfig.EffectiveDataFilterRules, one column per element of the
        /// rule's XML (FieldId, Relop, Expression, IgnoreForEvents and any other the rules carry).
        /// </summary>
        public static DataTable GetGlobalFiltersForForm()
        {
            StringWriter xml = new StringWriter();
            // Disposing the writer flushes it, so the StringWriter holds the complete XML before
            // it is read below.
            using (XmlTextWriter writer = new XmlTextWriter(xml))
            {
                MLConfig.Local.EffectiveDataFilterRules.WriteXml(writer);
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml fetches no external DTDs or entities.
            doc.XmlResolver = null;
            // Wrapping the output in one root element lets LoadXml accept it even when it holds
            // several top-level elements.
            doc.LoadXml("<EffectiveRules>" + xml.ToString() + "</EffectiveRules>");
            List<XmlElement> rules = doc.GetElementsByTagName("Rule").Cast<XmlElement>().ToList();

            DataTable table = new DataTable("GlobalFilters");
            // The four known columns always come first, in fixed order. Any other element names
            // follow in order of first appearance, and Distinct drops repeats.
            foreach (string column in new[] { "FieldId", "Relop", "Expression", "IgnoreForEvents" }
                .Concat(rules.SelectMany(r => r.ChildNodes.OfType<XmlElement>().Select(e => e.Name))).Distinct())
            {
                table.Columns.Add(column);
            }
            foreach (XmlElement rule in rules)
            {
                DataRow row = table.NewRow();
                foreach (XmlElement element in rule.ChildNodes.OfType<XmlElement>())
                {
                    // A rule that lacks an element leaves that cell DBNull; a repeated element
                    // keeps its last text.
                    row[element.Name] = element.InnerText;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        public static string ReportPoliciesInfo()
        {
            DataTable table = GetOtherPolicies();
            // All blocked reports go into one row, joined by "; ".
            table.Rows.Add(CommonStrings.PoliciesBlockedReports, string.Join("; ", GetBlockedReports()));
            foreach (KeyValuePair<string, bool> policy in GetSecurityPolicies())
            {
                // Each security data type becomes its own row, named with the interface label
                // prefix and holding "True" or "False".
                table.Rows.Add(InterfaceStrings.HidedDataTypesLbl + " " + policy.Key, policy.Value.ToString());
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}:{1}", "Policies", Environment.NewLine);
            sb.Append(Helper.DataTableToFormattedString(table));
            return sb.ToString();
        }

        public static string ReportFiltersInfo()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}:{1}", "Global data collection filters", Environment.NewLine);
            sb.Append(Helper.DataTableToFormattedString(GetGlobalFiltersForForm()));
            return sb.ToString();
        }
    }
}
