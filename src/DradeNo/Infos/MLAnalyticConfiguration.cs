/*
 * Copies the local MLConfig into one serializable object and writes such an object back into
 * MLConfig. GetAnalyticConfiguration reads MLConfig.Local once. It copies database connection
 * details, license keys and custom reports as plain values, and turns filter rules, policies,
 * additional farms and additional fields into XML strings. ApplyAnalyticConfiguration parses those
 * strings with the matching FromXml helpers, recreates the queue and statistics database objects
 * and replaces each config area. It then calls config.Update once, at the end. Every writer and
 * its reader must agree on element and attribute names, so a name changed on one side must also
 * change on the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MAPILab.SharePoint.Statistics.Administration.Policy;
using MAPILab.SharePoint.Statistics.Administration;
using System.IO;
using System.Xml;
using System.Reflection;
using Microsoft.SharePoint.Administration;
using MAPILab.SharePoint.Statistics.Common;
using System.Data.SqlClient;

namespace DradeNo.Infos
{
    /// <summary>
    /// [Serializable] lets the whole snapshot, including its XML strings, travel as one serialized
    /// object between GetAnalyticConfiguration and ApplyAnalyticConfiguration.
    /// </summary>
    [Serializable]
    public class MLAnalyticConfiguration
    {
        /// <summary>
        /// Filled by GetDbInfo, and passed field by field to MLStatDatabase.Create when the
        /// configuration is applied.
        /// </summary>
        public MLDatabaseInfo StatDb { get; set; }
        /// <summary>
        /// Filled by GetDbInfo, and passed to MLQueueDatabase.Create when the configuration is
        /// applied.
        /// </summary>
        public MLDatabaseInfo QueueDb { get; set; }
       
        /// <summary>
        /// License key strings in KeyList order; applying clears KeyList and adds each string back
        /// with AddKey.
        /// </summary>
        public string[] Keys { get; set; }
        /// <summary>
        /// Effective filter rules wrapped in an EffectiveRules root element; applying hands this
        /// string to EffectiveDataFilterRules.ReadXml.
        /// </summary>
        public string FiltersXml { get; set; }
        /// <summary>
        /// Output of GetPoliciesXml: a Policies root holding one Policy element per persisted,
        /// non-null policy field.
        /// </summary>
        public string Policies { get; set; }
        /// <summary>
        /// Output of GetAdditionalFarmsXml, which includes each farm's Username and Password
        /// attributes as written by the writer.
        /// </summary>
        public string AdditionalFarms { get; set; }
        /// <summary>
        /// Output of GetAdditionalFieldsXml; enum values are stored by name and parsed back with
        /// Enum.Parse.
        /// </summary>
        public string AdditionalFields { get; set; }

        /// <summary>
        /// Custom reports as plain strings, not XML.
        /// </summary>
        public string[] CustomReports { get; set; }

        /// <summary>
        /// Maps to MLConfig.PrepareReportWithQueueDisable in both directions.
        /// </summary>
        public bool PrepareWithQueueDisable { get; set; }

        /// <summary>
        /// Reads every area from a single MLConfig.Local instance, so all values come from the same
        /// config object.
        /// </summary>
        public static MLAnalyticConfiguration GetAnalyticConfiguration()
        {
            MLAnalyticConfiguration result = new MLAnalyticConfiguration();
            MLConfig config = MLConfig.Local;
            
            result.StatDb = GetDbInfo(config.StatDatabase);
            result.QueueDb = GetDbInfo(config.QueueDatabase);
            // The array is sized to KeyList.Count and filled by index, so keys keep their order.
            result.Keys = new string[config.LicenseStatus.KeyList.Count];
            for (int i = 0; i < config.LicenseStatus.KeyList.Count; i++)
            {
                result.Keys[i] = config.LicenseStatus.KeyList[i].Key;
            }
            
            //filters
            StringWriter filterXmlString = new StringWriter();
            // The rules are written as a fragment into the string writer; the next line adds a
            // single root around them.
            config.EffectiveDataFilterRules.WriteXml(new XmlTextWriter(filterXmlString));
            // The EffectiveRules wrapper gives the string one root element before it is read back
            // during apply.
            result.FiltersXml = "<EffectiveRules>" + filterXmlString.ToString() + "</EffectiveRules>";

            //Policies
            result.Policies = GetPoliciesXml(config.Policies);

            //Additional farms
            result.AdditionalFarms = GetAdditionalFarmsXml(config.AdditionalFarms);

            //Additional fields
            result.AdditionalFields = GetAdditionalFieldsXml(config.AdditionalFields);

            //Custom reports
            List<string> customReports = new List<string>();
            // Items are copied into a new list, so the result holds its own array rather than the
            // config's collection.
            foreach (string item in config.CustomReports)
            {
                customReports.Add(item);
            }
            result.CustomReports = customReports.ToArray();

            result.PrepareWithQueueDisable = config.PrepareReportWithQueueDisable;

            return result;
        }

        /// <summary>
        /// Steps run in a fixed order: keys, queue database, statistics database, filters,
        /// policies, farms, fields, reports and the flag. config.Update is reached only if every
        /// step succeeds. The database Create and Delete calls run before Update, so a later
        /// failure does not undo them.
        /// </summary>
        public static void ApplyAnalyticConfiguration(MLAnalyticConfiguration configuration)
        {
            MLConfig config = MLConfig.Local;

            // Clearing first means the key list ends up holding only the keys in the snapshot.
            config.LicenseStatus.KeyList.Clear();
            foreach (var keyString in configuration.Keys)
            {
                config.LicenseStatus.AddKey(keyString);
            }

            //Queue
            Guid queueDbId = MLQueueDatabase.Create(configuration.QueueDb.Server, configuration.QueueDb.Name, configuration.QueueDb.Usernmae, configuration.QueueDb.Password);
            

            // The old queue database is deleted only when one was set and its id differs from the
            // new one. On a first apply the stored id is Guid.Empty, so nothing is deleted; an
            // equal id keeps the object.
            if (config.QueueDatabaseId != Guid.Empty && config.QueueDatabaseId != queueDbId)
            {
                try
                {
                    // GetObject may return null for an id with no object; the cast throws if the
                    // object is of another type, and the catch below wraps that.
                    MLQueueDatabase queue = (MLQueueDatabase)SPFarm.Local.GetObject(config.QueueDatabaseId);
                    if (queue != null)
                    {
                        queue.Delete();
                    }
                }
                catch (Exception ex)
                {
                    // Any lookup or delete failure is rethrown with this message and the cause as
                    // the inner exception; Update is then never called.
                    throw new Exception("There is a problem connecting Queue database.", ex);
                }
            }
            // The new id is stored only after the old database has been handled.
            config.QueueDatabaseId = queueDbId;

            //Stat
            Guid statDbId = MLStatDatabase.Create(configuration.StatDb.Server, configuration.StatDb.Name, configuration.StatDb.Usernmae, configuration.StatDb.Password);
           
            // Same rule as for the queue database: delete the old statistics database only when it
            // was set and its id differs.
            if (config.StatDatabaseId != Guid.Empty && config.StatDatabaseId != statDbId)
            {
                try
                {
                    MLStatDatabase stat = (MLStatDatabase)SPFarm.Local.GetObject(config.StatDatabaseId);
                    if (stat != null)
                    {
                        stat.Delete();
                    }
                }
                catch (Exception ex)
                {
                    // Wraps the failure the same way as for the queue database, so the config is
                    // left un-updated.
                    throw new Exception("There is a problem connecting Statistic database.", ex);
                }
            }
            // Stored after the old statistics database has been handled.
            config.StatDatabaseId = statDbId;

            //Filters
            config.DataFilterRules = new MLDataFilterRules();
            // FiltersXml holds the EffectiveRules-wrapped fragment produced by
            // GetAnalyticConfiguration.
            StringReader stringReader = new StringReader(configuration.FiltersXml);
            // Empty is called on the same rules object that ReadXml fills next, before any XML is
            // read.
            config.EffectiveDataFilterRules.Empty("AnalyticsUtility");
            XmlTextReader filtersReader = new XmlTextReader(stringReader);
            // With Prohibit, a DOCTYPE in the input makes the reader throw an XmlException instead
            // of processing a DTD.
            filtersReader.DtdProcessing = DtdProcessing.Prohibit;
            config.EffectiveDataFilterRules.ReadXml(filtersReader);

            //Policy
            FillPoliciesFromXml(config.Policies, configuration.Policies);


            //AdditionalFarms
            config.AdditionalFarms = GetAdditionalFarmsFromXml(configuration.AdditionalFarms);


            //AdditionalFields
            config.AdditionalFields = GetAdditionalFieldsFromXml(configuration.AdditionalFields);
          

            //CustomReports
            config.CustomReports.Clear();
            // The list was cleared above, so it ends up holding exactly the snapshot's reports in
            // their order.
            foreach (var report in configuration.CustomReports)
            {
                config.CustomReports.Add(report);
            }

            // Copied before Update so the flag is persisted with the rest.
            config.PrepareReportWithQueueDisable = configuration.PrepareWithQueueDisable;

            // Persists every change made to config above in one call.
            config.Update();

        }

        #region Policy

        /// <summary>
        /// Updates the given MLPolicies in place. For each Policy element, the lowercase name
        /// attribute picks a public instance field and the element text becomes its value. Fields
        /// with no element, or without PersistedAttribute, keep their current value. A parse
        /// failure throws out of ApplyAnalyticConfiguration before Update.
        /// </summary>
        private static void FillPoliciesFromXml(MLPolicies policies, string xml)
        {
            using (StringReader stringReader = new StringReader(xml))
            {
                using (XmlTextReader reader = new XmlTextReader(stringReader))
                {
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    while (reader.Read())
                    {

                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "Policy")
                        {
                            string fieldName = reader.GetAttribute("name");
                            // Returns the element's text and moves the reader past the element's
                            // end tag.
                            string value = reader.ReadElementContentAsString();

                            FieldInfo info = policies.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public);
                            // A name that matches no public instance field gives null and is
                            // skipped.
                            if (info != null && IsFieldPersisted(info))
                            {
                                // The security collection is not an array but shares the
                                // '&'-joined format, so both take this branch.
                                bool reportSecurityDataTypeCollectionField = info.FieldType == typeof(MLReportSecurityDataTypeCollection);
                                if (info.FieldType.IsArray || reportSecurityDataTypeCollectionField)
                                {
                                    List<string> arrayElementsStringsList = new List<string>();
                                    // An empty value gives an empty list, so an array field
                                    // becomes a zero-length array rather than null.
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        foreach (var item in value.Split('&'))
                                        {
                                            arrayElementsStringsList.Add(item);
                                        }
                                    }
                                    if (reportSecurityDataTypeCollectionField)
                                    {
                                        foreach (var arrayElementsString in arrayElementsStringsList)
                                        {
                                            // Each item has the form "DisplayName: True". For
                                            // example, "Sites: False" splits into "Sites" and "
                                            // False", which is trimmed and parsed as false.
                                            var nameAndValue = arrayElementsString.Split(':');
                                            // Sets Value on the existing entry found by display
                                            // name; the collection object itself is not replaced.
                                            policies.reportSecurityDataTypeCollection.GetByDisplayName(nameAndValue[0]).Value = bool.Parse(nameAndValue[1].Trim());
                                        }
                                    }
                                    else
                                    {
                                        // For example, a Guid[] field with text "g1&g2" gives a
                                        // two-element Guid array, each element built with new
                                        // Guid. Element types that GetTypedObject does not handle
                                        // get default values.
                                        Type elementType = info.FieldType.GetElementType();
                                        Array array = Array.CreateInstance(elementType, arrayElementsStringsList.Count);
                                        for (int i = 0; i < arrayElementsStringsList.Count; i++)
                                        {
                                            array.SetValue(GetTypedObject(arrayElementsStringsList[i], elementType), i);
                                        }
                                        info.SetValue(policies, array);
                                    }
                                }
                                else
                                {
                                    // Scalar fields are converted by GetTypedObject; an
                                    // unsupported field type receives its default value.
                                    info.SetValue(policies, GetTypedObject(value, info.FieldType));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the field carries PersistedAttribute; reading and writing both use this test,
        /// so they cover the same fields.
        /// </summary>
        static bool IsFieldPersisted(FieldInfo fi)
        {
            return fi.GetCustomAttributes(typeof(PersistedAttribute), true).Length > 0;
        }

        /// <summary>
        /// Handles string, Guid, bool, int and enums. Malformed text makes the parse throw (for
        /// example bool.Parse("yes")). Enum.Parse accepts the names written by ToString. Any other
        /// type falls to GetDefault, so a long field with text "5" becomes 0.
        /// </summary>
        static object GetTypedObject(string value, Type type)
        {
            if (type == typeof(string))
            {
                return value;
            }
            if (type == typeof(Guid))
            {
                return new Guid(value);
            }
            if (type == typeof(bool))
            {
                return bool.Parse(value);
            }
            if (type == typeof(int))
            {
                return int.Parse(value);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            return GetDefault(type);
        }

        /// <summary>
        /// Value types get their zero value through Activator, for example false, 0 or
        /// DateTime.MinValue; reference types get null.
        /// </summary>
        static object GetDefault(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        #endregion

        #region XML
        /// <summary>
        /// Writes one Policy element per persisted public instance field. Null values are skipped,
        /// so applying the result leaves those fields on the target unchanged. Arrays and the
        /// security collection become '&amp;'-joined text; other values use ToString, whose bool,
        /// Guid, int and enum forms the reader parses back.
        /// </summary>
        private static string GetPoliciesXml(MLPolicies policies)
        {
            string result = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(sw))
                {
                    writer.WriteStartElement("Policies");
                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 4;
                    foreach (FieldInfo field in policies.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (IsFieldPersisted(field))
                        {
                            object val = field.GetValue(policies);
                            if (val != null)
                            {
                                writer.WriteStartElement("Policy");
                                writer.WriteAttributeString("name", field.Name);

                                bool reportSecurityDataTypeCollectionField = field.FieldType == typeof(MLReportSecurityDataTypeCollection);
                                // Elements of any array (strings, Guids) are joined by '&'.
                                if (field.FieldType.IsArray)
                                {
                                    // Cast<object> lets string.Join call ToString on each element.
                                    // An empty array gives an empty string, which the reader turns
                                    // back into a zero-length array.
                                    string arrayValues = string.Join("&", ((Array)val).Cast<object>());
                                    writer.WriteValue(arrayValues);
                                }
                                else if (reportSecurityDataTypeCollectionField)
                                {
                                    var arrayPolicy = val as MLReportSecurityDataTypeCollection;
                                    List<string> arrayValues = new List<string>();

                                    foreach (MLReportSecurityDataType item in arrayPolicy)
                                    {
                                        // Format "DisplayName: True", which FillPoliciesFromXml
                                        // splits on ':' and trims.
                                        arrayValues.Add(item.DisplayName + ": " + item.Value.ToString());
                                    }

                                    // Yields text such as "Sites: True&Lists: False", one display
                                    // name and value pair per collection item.
                                    writer.WriteValue(string.Join("&", arrayValues.ToArray()));
                                }
                                else
                                {
                                    // For example, a bool field is written as "True", which
                                    // bool.Parse accepts when the policies are read back.
                                    writer.WriteValue(val.ToString());
                                }
                                writer.WriteEndElement();
                            }
                        }
                    }
                    writer.WriteEndElement();

                    // Taken after the root end element, so the string holds the complete Policies
                    // document.
                    result = sw.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Builds filter rules with a small state machine. It remembers the last element name,
        /// stores the text of FieldId, Relop, Expression and IgnoreForEvents, and creates a rule at
        /// each Rule end tag. Any failure, including the bare exceptions below, is rethrown wrapped
        /// with one message.
        /// </summary>
        private static List<MLDataFilterRule> GetRulesFromXml(string xml)
        {
            List<MLDataFilterRule> rules = new List<MLDataFilterRule>();
            try
            {
                using (XmlTextReader rulesReader = new XmlTextReader(new StringReader(xml)))
                {
                    rulesReader.DtdProcessing = DtdProcessing.Prohibit;
                    string currNodeName = string.Empty;
                    MLDataFilterRule.InfoField fieldId = MLDataFilterRule.InfoField.None;
                    bool fieldIdProcessed = false;
                    MLDataFilterCondition.MLRelop relop = MLDataFilterCondition.MLRelop.CONTAINS;
                    bool relopProcessed = false;
                    string expression = string.Empty;
                    bool ignoreForEvents = false;
                    while (rulesReader.Read())
                    {
                        switch (rulesReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // Only the latest element name is kept; indentation whitespace
                                // arrives as Whitespace nodes, not Text, so the Text case ignores
                                // it.
                                currNodeName = rulesReader.Name;
                                break;
                            case XmlNodeType.Text:
                                switch (currNodeName)
                                {
                                    case "FieldId":
                                        fieldId = (MLDataFilterRule.InfoField)Enum.Parse(typeof(MLDataFilterRule.InfoField), rulesReader.Value);
                                        fieldIdProcessed = true;
                                        break;
                                    case "Relop":
                                        relop = (MLDataFilterCondition.MLRelop)Enum.Parse(typeof(MLDataFilterCondition.MLRelop), rulesReader.Value);
                                        relopProcessed = true;
                                        break;
                                    case "Expression":
                                        // An empty element such as <Expression/> produces no Text
                                        // node, so the expression stays empty.
                                        expression = rulesReader.Value;
                                        break;
                                    case "IgnoreForEvents":
                                        ignoreForEvents = Convert.ToBoolean(rulesReader.Value);
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                if (rulesReader.Name.Equals("Rule"))
                                {
                                    if (!fieldIdProcessed || !relopProcessed)
                                        throw new Exception();//Rule xml doesnot contain all values

                                    //throw exception if expression is not defined
                                    if (!relop.Equals(MLDataFilterCondition.MLRelop.LESS) && !relop.Equals(MLDataFilterCondition.MLRelop.GREATER)
                                        && !relop.Equals(MLDataFilterCondition.MLRelop.GREATEREQ) && !relop.Equals(MLDataFilterCondition.MLRelop.LESSEQ)
                                        && string.IsNullOrEmpty(expression))
                                        throw new Exception();//Empty expression only for "# less/greater/greater or equal/less or equal" conditions
                                    else
                                    {

                                        //everything is ok bild the rule
                                        MLDataFilterRule rule = MLDataFilterRule.CreateRule(fieldId, relop, expression, "Imported by utility", ignoreForEvents);
                                        // Each rule is tagged "Imported by utility" and added in
                                        // document order.
                                        rules.Add(rule);
                                    }

                                    // The flags and values are reset so one rule's values never
                                    // carry into the next; each Rule must give its own FieldId and
                                    // Relop.
                                    fieldIdProcessed = false;
                                    relopProcessed = false;
                                    expression = string.Empty;
                                    ignoreForEvents = false;
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The original exception is kept as the inner exception.
                throw new Exception("Error converting filter rules from xml.", exc);
            }
            return rules;
        }

        /// <summary>
        /// Writes one AdditionalField element per field, with Name, DisplayName, and Type and
        /// DataType as enum names; GetAdditionalFieldsFromXml reads the same four attributes.
        /// </summary>
        private static string GetAdditionalFieldsXml(MLAdditionalFieldsCollection2 additionalFields)
        {
            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(sw))
                {
                    writer.WriteStartElement("AdditionalFields");
                    foreach (MLAdditionalField2 field in additionalFields)
                    {
                        writer.WriteStartElement("AdditionalField");
                        writer.WriteAttributeString("Name", field.Name);
                        writer.WriteAttributeString("DisplayName", field.DisplayName);
                        writer.WriteAttributeString("Type", field.Type.ToString());
                        writer.WriteAttributeString("DataType", field.DataType.ToString());
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    // The string is taken inside the using blocks, after the root element is
                    // closed.
                    return sw.ToString();
                }
            }
        }

        /// <summary>
        /// Builds a new collection with AddField for each AdditionalField element. A missing Type
        /// or DataType attribute gives null, which makes Enum.Parse throw.
        /// </summary>
        private static MLAdditionalFieldsCollection2 GetAdditionalFieldsFromXml(string xml)
        {
            MLAdditionalFieldsCollection2 additionalFields = new MLAdditionalFieldsCollection2();
            using (StringReader stringReader = new StringReader(xml))
            {
                using (XmlTextReader reader = new XmlTextReader(stringReader))
                {
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    while (reader.Read())
                    {

                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "AdditionalField")
                        {
                            string name = reader.GetAttribute("Name");
                            string displayName = reader.GetAttribute("DisplayName");
                            MLAdditionalFieldType2 type = (MLAdditionalFieldType2)Enum.Parse(typeof(MLAdditionalFieldType2), reader.GetAttribute("Type"));
                            MLAdditionalFieldDataType2 dataType = (MLAdditionalFieldDataType2)Enum.Parse(typeof(MLAdditionalFieldDataType2), reader.GetAttribute("DataType"));

                            additionalFields.AddField(type, name, displayName, dataType);
                        }
                    }
                }
            }
            return additionalFields;
        }

        /// <summary>
        /// Writes one AdditionalFarm element per farm. WindowsAuth is written as "True" or "False",
        /// which bool.Parse reads back.
        /// </summary>
        private static string GetAdditionalFarmsXml(MLAdditionalFarm[] additionalFarms)
        {
            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(sw))
                {
                    writer.WriteStartElement("AdditionalFarms");
                    foreach (MLAdditionalFarm farm in additionalFarms)
                    {
                        writer.WriteStartElement("AdditionalFarm");
                        writer.WriteAttributeString("Server", farm.ServerName);
                        writer.WriteAttributeString("Database", farm.Database);
                        writer.WriteAttributeString("Name", farm.Name);
                        writer.WriteAttributeString("Username", farm.User);
                        writer.WriteAttributeString("Password", farm.Password);
                        writer.WriteAttributeString("WindowsAuth", farm.IsWindowsAuthentication.ToString());
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    return sw.ToString();
                }
            }
        }

        /// <summary>
        /// WindowsAuth chooses the constructor. When it is true, the Username and Password
        /// attributes are read but not passed on. A missing WindowsAuth attribute makes bool.Parse
        /// throw ArgumentNullException.
        /// </summary>
        private static MLAdditionalFarm[] GetAdditionalFarmsFromXml(string xml)
        {
            List<MLAdditionalFarm> additionalFarms = new List<MLAdditionalFarm>();
            using (StringReader stringReader = new StringReader(xml))
            {
                using (XmlTextReader reader = new XmlTextReader(stringReader))
                {
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    while (reader.Read())
                    {

                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "AdditionalFarm")
                        {
                            string server = reader.GetAttribute("Server");
                            string database = reader.GetAttribute("Database");
                            string name = reader.GetAttribute("Name");
                            
                            string username = reader.GetAttribute("Username");
                            string password = reader.GetAttribute("Password");
                            bool isWinAuth = bool.Parse(reader.GetAttribute("WindowsAuth"));
                            if (isWinAuth)
                            {
                                MLAdditionalFarm farm = new MLAdditionalFarm(server, database, name);
                                additionalFarms.Add(farm);
                            }
                            else
                            {
                                MLAdditionalFarm farm = new MLAdditionalFarm(server, database, username, password, name);
                                additionalFarms.Add(farm);
                            }
                        }
                    }
                }
            }
            // Farms are returned in document order; the array replaces config.AdditionalFarms
            // entirely.
            return additionalFarms.ToArray();
        }

        /// <summary>
        /// Writes each report string as the text of its own CustomReport element under a
        /// CustomReports root.
        /// </summary>
        private static string GetCustomReportsXml(MLCustomXmlReports reports)
        {
            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(sw))
                {
                    writer.WriteStartElement("CustomReports");
                    foreach (string report in reports)
                    {
                        writer.WriteStartElement("CustomReport");
                        writer.WriteValue(report);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                return sw.ToString();
            }
        }

        /// <summary>
        /// Reads the text of each CustomReport element into a new MLCustomXmlReports, in document
        /// order.
        /// </summary>
        private static MLCustomXmlReports GetCustomReportsFromXml(string xml)
        {
            MLCustomXmlReports reports = new MLCustomXmlReports();
            using (StringReader stringReader = new StringReader(xml))
            {
                using (XmlTextReader reader = new XmlTextReader(stringReader))
                {
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    while (reader.Read())
                    {

                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "CustomReport")
                        {
                            reports.Add(reader.ReadElementContentAsString());
                        }
                    }
                }
            }
            return reports;
        }
        #endregion

        /// <summary>
        /// Builds the server string from the server name, adding "\instance" for a named instance.
        /// For example, server SQL01 with instance SHAREPOINT gives "SQL01\SHAREPOINT", and an
        /// empty instance name gives "SQL01". This string is later passed to the database Create
        /// methods.
        /// </summary>
        private static MLDatabaseInfo GetDbInfo(SPDatabase db)
        {
            MLDatabaseInfo result = new MLDatabaseInfo();
            result.Name = db.Name;
            result.Server = db.ServiceInstance.Server.Name;
            if (!string.IsNullOrEmpty(db.ServiceInstance.Name))
                result.Server = result.Server + "\\" + db.ServiceInstance.Name;
            // Username and Password are copied as SPDatabase reports them.
            result.Usernmae = db.Username;
            result.Password = db.Password;

            return result;
        }
    }
}
