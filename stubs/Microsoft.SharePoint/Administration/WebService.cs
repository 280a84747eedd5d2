// Stand-in for SharePoint's web services, web applications, IIS settings and web.config modifications (kept in farm.xml).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;

namespace Microsoft.SharePoint.Administration
{
    /// <summary>
    /// This stub has only Default; SharePoint's SPUrlZone also has Intranet, Internet, Custom and
    /// Extranet.
    /// </summary>
    public enum SPUrlZone { Default }

    /// <summary>A web service of the farm: Name "" is the content service, "WSS_Administration" Central Administration's.</summary>
    public class SPWebService : SPService
    {
        [Persisted]
        private Collection<SPWebConfigModification> m_WebConfigModifications = new Collection<SPWebConfigModification>();
        [Persisted]
        private List<SPWebConfigModification> m_AppliedWebConfigModifications = new List<SPWebConfigModification>();
        [Persisted]
        private List<Guid> m_Features = new List<Guid>();

        protected SPWebService()
        {
        }

        public static SPWebService ContentService => SPFarm.Local?.GetChild<SPWebService>(string.Empty);

        public static SPWebService AdministrationService => SPFarm.Local?.GetChild<SPWebService>("WSS_Administration");

        public Collection<SPWebConfigModification> WebConfigModifications => m_WebConfigModifications;

        public SPWebApplicationCollection WebApplications => new SPWebApplicationCollection(this);

        public SPFeatureCollection Features => new SPFeatureCollection(this, m_Features, false);

        /// <summary>
        /// Writes the modifications into the web.config of every zone of every web application of
        /// this service, and removes the nodes of modifications applied before but no longer listed.
        /// </summary>
        public void ApplyWebConfigModifications()
        {
            // SharePoint hands these changes to a timer job that edits web.config on each server
            // later. This stub edits the files in the local zone folders at once and skips any
            // folder that has no web.config.
            var now = m_WebConfigModifications.OrderBy(m => m.Sequence).ToList();
            var gone = m_AppliedWebConfigModifications.Where(a => !now.Any(m => m.SameAs(a))).ToList();
            foreach (var app in WebApplications)
            {
                foreach (var iis in app.IisSettings.Values)
                {
                    var file = Path.Combine(iis.Path.FullName, "web.config");
                    if (!File.Exists(file))
                    {
                        continue;
                    }
                    var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                    doc.Load(file);
                    gone.ForEach(m => m.Remove(doc));
                    now.ForEach(m => m.Apply(doc));
                    doc.Save(file);
                }
            }
            m_AppliedWebConfigModifications = now;
            Update();
        }
    }

    public class SPWebServiceCollection : SPPersistedObjectCollection<SPWebService>
    {
        public SPWebServiceCollection(SPFarm farm) : base(() => farm?.store.Children<SPWebService>(farm))
        {
        }
    }

    public class SPWebApplicationCollection : SPPersistedObjectCollection<SPWebApplication>
    {
        internal SPWebApplicationCollection(SPWebService service) : base(() => service.store?.Children<SPWebApplication>(service))
        {
        }
    }

    /// <summary>A web application: a child of its web service; its site collections are its children.</summary>
    public class SPWebApplication : SPPersistedObject
    {
        [Persisted]
        private List<SPIisSettings> m_IisSettings = new List<SPIisSettings>();

        protected SPWebApplication()
        {
        }

        public SPSiteCollection Sites => new SPSiteCollection(this);

        public Dictionary<SPUrlZone, SPIisSettings> IisSettings => m_IisSettings.ToDictionary(s => s.Zone);

        public SPContentDatabaseCollection ContentDatabases => new SPContentDatabaseCollection(this);
    }

    public class SPAdministrationWebApplication : SPWebApplication
    {
        protected SPAdministrationWebApplication()
        {
        }

        public static SPAdministrationWebApplication Local => FarmStore.Current?.All<SPAdministrationWebApplication>().FirstOrDefault();
    }

    public class SPSiteCollection : IEnumerable<SPSite>
    {
        private readonly SPWebApplication app;

        internal SPSiteCollection(SPWebApplication app)
        {
            this.app = app;
        }

        public SPSite this[int index] => new SPSite(Records()[index]);

        private List<SPSiteData> Records() => app.store?.Children<SPSiteData>(app) ?? new List<SPSiteData>();

        public IEnumerator<SPSite> GetEnumerator() => Records().Select(r => new SPSite(r)).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>IIS settings of one zone; Path (the web.config folder) may be relative to SP_FARM_HOME in farm.xml.</summary>
    public class SPIisSettings
    {
        [Persisted]
        private SPUrlZone m_Zone;
        [Persisted]
        private string m_Path;

        private SPIisSettings()
        {
        }

        internal SPUrlZone Zone => m_Zone;

        public DirectoryInfo Path => string.IsNullOrEmpty(m_Path) ? null : new DirectoryInfo(FarmStore.Resolve(m_Path));
    }

    /// <summary>One web.config change: Path = XPath of the parent, Name = XPath of the child below it, Value = the child's XML.</summary>
    public class SPWebConfigModification
    {
        /// <summary>
        /// This stub has only EnsureChildNode; SharePoint also has EnsureAttribute and
        /// EnsureSection.
        /// </summary>
        public enum SPWebConfigModificationType { EnsureChildNode }

        [Persisted]
        private string m_Name;
        [Persisted]
        private string m_Path;
        [Persisted]
        private string m_Owner;
        [Persisted]
        private uint m_Sequence;
        [Persisted]
        private SPWebConfigModificationType m_Type;
        [Persisted]
        private string m_Value;

        private SPWebConfigModification()
        {
        }

        public SPWebConfigModification(string name, string xpath)
        {
            m_Name = name;
            m_Path = xpath;
        }

        public string Name => m_Name;

        public string Path => m_Path;

        public string Owner { get => m_Owner; set => m_Owner = value; }

        public uint Sequence { get => m_Sequence; set => m_Sequence = value; }

        public SPWebConfigModificationType Type { get => m_Type; set => m_Type = value; }

        public string Value { get => m_Value; set => m_Value = value; }

        internal bool SameAs(SPWebConfigModification m) => m.m_Type == m_Type && m.m_Path == m_Path && m.m_Name == m_Name;

        internal void Apply(XmlDocument doc)
        {
            var parent = doc.SelectSingleNode(m_Path) ?? CreatePath(doc, m_Path);
            if (parent.SelectSingleNode(m_Name) == null)
            {
                var fragment = doc.CreateDocumentFragment();
                fragment.InnerXml = m_Value;
                parent.AppendChild(fragment);
            }
        }

        internal void Remove(XmlDocument doc)
        {
            var node = doc.SelectSingleNode(m_Path)?.SelectSingleNode(m_Name);
            node?.ParentNode.RemoveChild(node);
        }

        /// <summary>Creates the missing elements of a plain path such as /configuration/a/b.</summary>
        private static XmlNode CreatePath(XmlDocument doc, string path)
        {
            XmlNode node = doc;
            foreach (var step in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                node = node.SelectSingleNode(step) ?? node.AppendChild(doc.CreateElement(step));
            }
            return node;
        }
    }
}
