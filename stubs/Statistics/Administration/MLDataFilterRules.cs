// Stand-in for the analytics add-on's data collection filter rules (which hits are not collected).
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace MAPILab.SharePoint.Statistics.Administration
{
    /// <summary>
    /// A set of rules. XML form: &lt;Rules ModifiedBy=".." Modified=".."&gt; with one &lt;Rule&gt; per rule holding
    /// FieldId, Relop, Expression, Comment and IgnoreForEvents elements.
    /// </summary>
    public class MLDataFilterRules
    {
        [Persisted]
        private List<MLDataFilterRule> m_Rules = new List<MLDataFilterRule>();
        [Persisted]
        private string m_ModifiedBy;
        [Persisted]
        private DateTime m_Modified;

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Rules");
            writer.WriteAttributeString("ModifiedBy", m_ModifiedBy ?? string.Empty);
            writer.WriteAttributeString("Modified", XmlConvert.ToString(m_Modified, XmlDateTimeSerializationMode.RoundtripKind));
            foreach (MLDataFilterRule rule in m_Rules)
            {
                writer.WriteStartElement("Rule");
                writer.WriteElementString("FieldId", rule.FieldId.ToString());
                writer.WriteElementString("Relop", rule.Relop.ToString());
                writer.WriteElementString("Expression", rule.Expression ?? string.Empty);
                writer.WriteElementString("Comment", rule.Comment ?? string.Empty);
                writer.WriteElementString("IgnoreForEvents", XmlConvert.ToString(rule.IgnoreForEvents));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>Adds every Rule element the reader holds (at any depth) to the set.</summary>
        public void ReadXml(XmlReader reader)
        {
            while (!reader.EOF)
            {
                if (reader.NodeType != XmlNodeType.Element || reader.Name != "Rule")
                {
                    reader.Read();
                    continue;
                }
                var rule = (XElement)XNode.ReadFrom(reader);
                string ignore = (string)rule.Element("IgnoreForEvents");
                m_Rules.Add(MLDataFilterRule.CreateRule(
                    (MLDataFilterRule.InfoField)Enum.Parse(typeof(MLDataFilterRule.InfoField), (string)rule.Element("FieldId")),
                    (MLDataFilterCondition.MLRelop)Enum.Parse(typeof(MLDataFilterCondition.MLRelop), (string)rule.Element("Relop")),
                    (string)rule.Element("Expression") ?? string.Empty, (string)rule.Element("Comment"),
                    !string.IsNullOrEmpty(ignore) && XmlConvert.ToBoolean(ignore)));
            }
        }

        /// <summary>Removes every rule and records who did it.</summary>
        public void Empty(string modifiedBy)
        {
            m_Rules.Clear();
            m_ModifiedBy = modifiedBy;
            m_Modified = DateTime.Now;
        }
    }

    public class MLDataFilterRule
    {
        /// <summary>The hit value a rule tests.</summary>
        public enum InfoField
        {
            None,
            Url,
            UserLogin,
            IPAddress
        }

        [Persisted]
        private InfoField m_FieldId;
        [Persisted]
        private MLDataFilterCondition.MLRelop m_Relop;
        [Persisted]
        private string m_Expression;
        [Persisted]
        private string m_Comment;
        [Persisted]
        private bool m_IgnoreForEvents;

        private MLDataFilterRule()
        {
        }

        public InfoField FieldId => m_FieldId;

        public MLDataFilterCondition.MLRelop Relop => m_Relop;

        public string Expression => m_Expression;

        public string Comment => m_Comment;

        public bool IgnoreForEvents => m_IgnoreForEvents;

        public static MLDataFilterRule CreateRule(InfoField field, MLDataFilterCondition.MLRelop relop, string expression, string comment, bool ignoreForEvents)
        {
            return new MLDataFilterRule { m_FieldId = field, m_Relop = relop, m_Expression = expression, m_Comment = comment, m_IgnoreForEvents = ignoreForEvents };
        }
    }

    public class MLDataFilterCondition
    {
        /// <summary>How a rule compares the hit value with its expression.</summary>
        public enum MLRelop
        {
            CONTAINS,
            STARTSWITH,
            LESS,
            GREATER,
            LESSEQ,
            GREATEREQ
        }
    }
}
