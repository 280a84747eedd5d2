/*
 * Finds the web.config of every IIS zone of every web application in the local farm and reports
 * whether each one holds all entries listed in `MLInstallationVars.webConfigModifications2013`. It
 * can also write or remove those entries. Each list item is an XPath expression. Removal deletes
 * the first node it matches. Creation walks the path step by step: SplitXpath splits it on slashes
 * outside brackets, existing elements are followed, and missing ones are created with attributes
 * parsed out of `[@name='value']` predicates by GetAttributes. Both ApplyToWebConfig and
 * RemoveFromWebConfig copy the file to a timestamped backup before loading it, so a failed backup
 * stops them before anything is changed.
 */
using DradeNo.Infos;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;

namespace DradeNo
{

    class MLWebConfigManual
    {
        /// <summary>
        /// Returns an empty list when there is no local farm. A zone is listed only when its IIS
        /// path is set and a web.config actually exists there. DisplayName stands in when the
        /// application's Name is empty.
        /// </summary>
        private static List<MLManualWebConfigInfo> GetAllWebConfigs()
        {
            List<MLManualWebConfigInfo> result = new List<MLManualWebConfigInfo>();

            SPFarm farm = SPFarm.Local;
            if (farm == null)
                return result;
            SPWebServiceCollection srvcColl = new SPWebServiceCollection(farm);

            if (srvcColl != null)
            {

                foreach (SPWebService srvc in srvcColl)
                {
                    if (srvc.WebApplications != null)
                    {
                        foreach (SPWebApplication wapp in srvc.WebApplications)
                        {
                            if (wapp.IisSettings != null)
                            {
                                string webAppName = wapp.Name;

                                if (string.IsNullOrEmpty(webAppName))
                                    webAppName = wapp.DisplayName;
                                foreach (SPUrlZone zone in wapp.IisSettings.Keys)
                                {
                                    SPIisSettings iisSett = wapp.IisSettings[zone];
                                    if (iisSett.Path != null)
                                    {
                                        string cfgPath = Path.Combine(iisSett.Path.ToString(), "web.config");
                                        
                                        if (File.Exists(cfgPath))
                                        {
                                            result.Add(new MLManualWebConfigInfo { WebAppName = webAppName, Path = cfgPath, ZoneName = zone.ToString() });
                                        }
                                    }
                                }
                            }
                        }



                    }
                }
            }
            return result;
        }

        private static DataTable GetEmptyWebConfigsModsInfo()
        {
            DataTable res = new DataTable();
            res.Columns.Add(new DataColumn("WebApp"));
            res.Columns.Add(new DataColumn("Zone"));
            res.Columns.Add(new DataColumn("Path"));
            res.Columns.Add(new DataColumn("Status"));
            return res;
        }

        public static System.Data.DataTable GetWebConfigsModsInfo()
        {
            var allWebCfgs = GetAllWebConfigs();

            DataTable resTbl = GetEmptyWebConfigsModsInfo();
            foreach (var cfg in allWebCfgs)
            {
                DataRow dr = resTbl.NewRow();
                dr["WebApp"] = cfg.WebAppName;
                dr["Zone"] = cfg.ZoneName;
                dr["Path"] = cfg.Path;
                // Status holds the boolean from CheckWebConfigForMapilabsRecords; Load throws here
                // if a listed file cannot be read or parsed.
                dr["Status"] = CheckWebConfigForMapilabsRecords(cfg.Path);
                resTbl.Rows.Add(dr);
            }
            return resTbl;
        }

        /// <summary>
        /// Each entry is removed and then rebuilt. A matched node is therefore replaced by a new
        /// element carrying only the attributes named in its XPath, and any other attributes or
        /// children are lost.
        /// </summary>
        public static void ApplyToWebConfig(string pathToConfig)
        {
            CreateWebConfigBackup(pathToConfig);
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as DTDs referenced
            // by the file.
            doc.XmlResolver = null;
            doc.Load(pathToConfig);

            foreach (string xpath in MLInstallationVars.webConfigModifications2013)
            {
                RemoveXmlNodeFromXpath(doc, xpath);
                CreateXmlNodeFromXpath(doc, xpath);
            }

            doc.Save(pathToConfig);
        }

        public static void RemoveFromWebConfig(string pathToConfig)
        {
            CreateWebConfigBackup(pathToConfig);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(pathToConfig);

            foreach (string xpath in MLInstallationVars.webConfigModifications2013)
            {
                RemoveXmlNodeFromXpath(doc, xpath);
            }

            doc.Save(pathToConfig);
        }


        #region XML Generation from xpath
        /// <summary>
        /// Only the first node matched is removed; a missing node is ignored.
        /// </summary>
        static void RemoveXmlNodeFromXpath(XmlDocument doc, string xpath)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            if (node != null)
            {
                node.ParentNode.RemoveChild(node);
            }
        }

        static string[] SplitXpath(string xpath)
        {
            List<string> result = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool startedParentheses = false;

            foreach (char c in xpath)
            {
                if (c == '[')
                {
                    // A single flag, not a depth count, tracks whether the scan is inside a
                    // predicate.
                    startedParentheses = true;
                }

                if (c == ']')
                {
                    startedParentheses = false;
                }

                if ((c == '/') && (!startedParentheses))
                {
                    result.Add(sb.ToString());
                    sb = new StringBuilder();
                }
                else
                {
                    sb.Append(c);
                }
            }
            result.Add(sb.ToString());

            return result.ToArray();
        }

        /// <summary>
        /// Returns the existing node if the whole XPath already matches, so nothing is added twice.
        /// Otherwise each part is evaluated relative to the node reached so far, starting from the
        /// document; empty parts from leading slashes are skipped.
        /// </summary>
        static XmlNode CreateXmlNodeFromXpath(XmlDocument doc, string xpath)
        {
            XmlNode resultNode = doc;

            var node = resultNode.SelectSingleNode(xpath);

            if (node != null)
                return node;

            string[] parts = SplitXpath(xpath);

            foreach (string part in parts)
            {
                string xpartCurrent = part.Trim();
                if (!string.IsNullOrEmpty(xpartCurrent))
                {
                    XmlNodeList nodeLst = resultNode.SelectNodes(xpartCurrent);
                    // The path must be unambiguous: a step matching several nodes aborts creation
                    // rather than picking one.
                    if (nodeLst.Count > 1)
                        throw new Exception("Xpath part met several times");

                    if (nodeLst.Count == 1)
                        resultNode = nodeLst[0];
                    else
                    {
                        string nodeName = string.Empty;
                        string nodeAttrs = string.Empty;
                        if (xpartCurrent.Contains("["))
                        {
                            // Everything before the first `[` is the element name and the rest
                            // goes to GetAttributes. For example, `add[@key='X']` creates `<add
                            // key="X"/>` under the current node.
                            nodeName = xpartCurrent.Substring(0, xpartCurrent.IndexOf('['));
                            nodeAttrs = xpartCurrent.Substring(xpartCurrent.IndexOf('['));
                        }
                        else
                            nodeName = xpartCurrent;

                        XmlNode newNode = doc.CreateElement(nodeName);
                        if (!string.IsNullOrEmpty(nodeAttrs))
                        {
                            var xmlAttrs = GetAttributes(nodeAttrs);
                            foreach (string attrName in xmlAttrs.Keys)
                            {
                                var xmlAttr = doc.CreateAttribute(attrName);
                                xmlAttr.Value = xmlAttrs[attrName];
                                newNode.Attributes.Append(xmlAttr);
                            }
                        }
                        resultNode.AppendChild(newNode);
                        resultNode = newNode;
                    }
                }
            }
            return resultNode;
        }

        static Dictionary<string, string> GetAttributes(string xpathAttrPart)
        {
            // sample: ...\[@Type='RemoteState']

            bool startedInsertion = false;
            bool needAttr = false;
            string currAttr = string.Empty;
            string currValue = string.Empty;

            Dictionary<string, string> parsedAtrs = new Dictionary<string, string>();

            foreach (char c in xpathAttrPart)
            {
                if ((c == '"') || (c == '\'') || (c == '@'))
                    continue;
                if (c == '[')
                {
                    startedInsertion = true;
                    needAttr = true;
                    currAttr = string.Empty;
                    currValue = string.Empty;
                    continue;
                }
                else if (c == '=')
                {
                    if (needAttr)
                    {
                        needAttr = false;
                        continue;
                    }
                    else
                    {
                        // Only the first `=` separates name from value; later ones belong to the
                        // value.
                        currValue += c.ToString();
                        continue;
                    }
                }
                else if (c == ']')
                {
                    startedInsertion = false;
                    parsedAtrs.Add(currAttr, currValue);
                    continue;
                }

                if (startedInsertion)
                {
                    if (needAttr)
                        currAttr += c.ToString();
                    else
                        currValue += c.ToString();
                }
            }
            return parsedAtrs;
        }
        #endregion

        #region Checking and altering web configs

        /// <summary>
        /// Returns true only if every listed XPath matches in the file; an empty list gives true.
        /// </summary>
        static bool CheckWebConfigForMapilabsRecords(string webConfig)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(webConfig);
            foreach (string xpath in MLInstallationVars.webConfigModifications2013)
            {
                if (doc.SelectSingleNode(xpath) == null)
                    return false;
            }
            return true;
        }

        static void CreateWebConfigBackup(string pathToConfig)
        {
            // Two backups within the same second get the same name; File.Copy then throws because
            // overwrite is not allowed.
            string backUpFileName = string.Format("{0}.{1}-{2}", pathToConfig, "har_backup", DateTime.Now.ToString("ddMMyyyyHHmmss"));
            File.Copy(pathToConfig, backUpFileName);
        }
        
        #endregion
    }
}
