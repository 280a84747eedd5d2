// Stand-in for SharePoint site collections, webs, lists, files and features (site collections are kept in farm.xml, files under $SP_FARM_HOME/content).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// The farm.xml record of a site collection: a child of its web application, Name = its absolute
    /// URL (no trailing slash).
    /// </summary>
    internal sealed class SPSiteData : SPPersistedObject
    {
        [Persisted]
        internal int m_UIVersion = 15;
        [Persisted]
        internal bool m_Locked;
        [Persisted]
        internal List<Guid> m_Features = new List<Guid>();
        [Persisted]
        internal List<SPListData> m_Lists = new List<SPListData>();

        private SPSiteData()
        {
        }
    }

    /// <summary>A list of a site collection; Url is relative to the site (e.g. "Shared Documents").</summary>
    internal sealed class SPListData
    {
        [Persisted]
        internal string m_Url;
        [Persisted]
        internal bool m_DocumentLibrary;
    }

    public class SPSite : IDisposable
    {
        private readonly SPSiteData data;

        internal SPSite(SPSiteData data)
        {
            this.data = data;
        }

        public SPSite(Guid id)
        {
            data = FarmStore.Current?.Get(id) as SPSiteData ?? throw new FileNotFoundException(string.Format("The site with the id {0} could not be found.", id));
        }

        /// <summary>The site collection whose URL is the longest prefix of the URL.</summary>
        public SPSite(string requestUrl)
        {
            var url = Normalize(requestUrl);
            data = FarmStore.Current?.All<SPSiteData>().Where(s => IsUnder(url, s.Name)).OrderByDescending(s => s.Name.Length).FirstOrDefault()
                ?? throw new FileNotFoundException(string.Format("The Web application at {0} could not be found. Verify that you have typed the URL correctly.", requestUrl));
        }

        internal static string Normalize(string url) => Uri.UnescapeDataString((url ?? string.Empty).Trim()).TrimEnd('/');

        internal static bool IsUnder(string url, string prefix)
        {
            prefix = Normalize(prefix);
            return url.Equals(prefix, StringComparison.OrdinalIgnoreCase)
                || url.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase) || url.StartsWith(prefix + "?", StringComparison.OrdinalIgnoreCase);
        }

        internal SPSiteData Data => data;

        public Guid ID => data.Id;

        public string Url => data.Name;

        public SPWebApplication WebApplication => data.Parent as SPWebApplication;

        /// <summary>
        /// Each call gives a new SPWeb, whereas SharePoint caches RootWeb on the SPSite.
        /// </summary>
        public SPWeb RootWeb => new SPWeb(this);

        public SPFeatureCollection Features => new SPFeatureCollection(data, data.m_Features, data.m_Locked);

        /// <summary>
        /// This always gives the root web, whereas SharePoint opens the web named by the URL the
        /// SPSite was made from.
        /// </summary>
        public SPWeb OpenWeb() => new SPWeb(this);

        /// <summary>
        /// Empty here, whereas SharePoint's Dispose frees the site's unmanaged resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        private readonly SPSite site;

        internal SPWeb(SPSite site)
        {
            this.site = site;
        }

        public int UIVersion => site.Data.m_UIVersion;

        /// <summary>The list whose URL the given URL starts with; FileNotFoundException when none.</summary>
        public SPList GetListFromUrl(string pageUrl)
        {
            var url = SPSite.Normalize(pageUrl);
            var list = site.Data.m_Lists.Where(l => SPSite.IsUnder(url, site.Url + "/" + l.m_Url)).OrderByDescending(l => l.m_Url.Length).FirstOrDefault()
                ?? throw new FileNotFoundException(string.Format("No list of {0} has the URL {1}.", site.Url, pageUrl));
            return list.m_DocumentLibrary ? new SPDocumentLibrary(site, list) : new SPList(site, list);
        }

        /// <summary>
        /// Empty, unlike SharePoint's SPWeb.Dispose, which frees unmanaged resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SPList
    {
        internal SPList(SPSite site, SPListData data)
        {
            RootFolder = new SPFolder(site, data);
        }

        public SPFolder RootFolder { get; }
    }

    public class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(SPSite site, SPListData data) : base(site, data)
        {
        }
    }

    public class SPFolder
    {
        internal SPFolder(SPSite site, SPListData list)
        {
            var uri = new Uri(site.Url);
            var parts = new[] { FarmStore.Home, "content", uri.Host }
                .Concat((uri.AbsolutePath + "/" + list.m_Url).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString));
            Files = new SPFileCollection(Path.Combine(parts.ToArray()));
        }

        public SPFileCollection Files { get; }

        /// <summary>The files are on disk already; nothing else to save.</summary>
        public void Update()
        {
        }
    }

    /// <summary>The files of a folder, kept in $SP_FARM_HOME/content/host/site path/list URL/.</summary>
    public class SPFileCollection
    {
        private readonly string folder;

        internal SPFileCollection(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// Unlike SharePoint, which returns the new SPFile and places it in any folders named in
        /// urlOfFile, this returns nothing and keeps only the file name.
        /// </summary>
        public void Add(string urlOfFile, Stream file, bool overwrite)
        {
            var path = Path.Combine(folder, Path.GetFileName(urlOfFile));
            if (!overwrite && File.Exists(path))
            {
                throw new IOException(string.Format("A file with the name {0} already exists.", urlOfFile));
            }
            Directory.CreateDirectory(folder);
            using (var target = File.Create(path))
            {
                file.CopyTo(target);
            }
        }
    }

    /// <summary>The activated features of a site collection or web service.</summary>
    public class SPFeatureCollection : IEnumerable<SPFeature>
    {
        private readonly SPPersistedObject owner;
        private readonly List<Guid> ids;
        private readonly bool locked;

        internal SPFeatureCollection(SPPersistedObject owner, List<Guid> ids, bool locked)
        {
            this.owner = owner;
            this.ids = ids ?? new List<Guid>();
            this.locked = locked;
        }

        public SPFeature this[Guid featureId] => ids.Contains(featureId) ? new SPFeature(featureId, owner.Farm) : null;

        public SPFeature Add(Guid featureId)
        {
            Check();
            if (!(owner.Farm?.GetObject(featureId) is SPFeatureDefinition))
            {
                throw new InvalidOperationException(string.Format("Feature with Id '{0}' is not installed in this farm, and cannot be added to this scope.", featureId));
            }
            if (ids.Contains(featureId))
            {
                throw new InvalidOperationException(string.Format("Feature with Id '{0}' is already activated at this scope.", featureId));
            }
            // Only the id is recorded, whereas SharePoint activation also runs the feature's
            // receiver.
            ids.Add(featureId);
            owner.Update();
            return this[featureId];
        }

        public void Remove(Guid featureId)
        {
            Remove(featureId, false);
        }

        /// <summary>
        /// force is ignored here, whereas SharePoint uses it to deactivate even when errors occur.
        /// </summary>
        public void Remove(Guid featureId, bool force)
        {
            Check();
            if (!ids.Remove(featureId))
            {
                throw new InvalidOperationException(string.Format("Feature with Id '{0}' is not activated at this scope.", featureId));
            }
            owner.Update();
        }

        private void Check()
        {
            if (locked)
            {
                throw new UnauthorizedAccessException("Access denied: the site collection is locked.");
            }
        }

        public IEnumerator<SPFeature> GetEnumerator() => ids.ToList().Select(id => new SPFeature(id, owner.Farm)).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SPFeature
    {
        private readonly SPFarm farm;

        internal SPFeature(Guid id, SPFarm farm)
        {
            DefinitionId = id;
            this.farm = farm;
        }

        public Guid DefinitionId { get; }

        /// <summary>Null when the farm lacks the definition.</summary>
        public SPFeatureDefinition Definition => farm?.GetObject(DefinitionId) as SPFeatureDefinition;
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        /// <summary>This process already acts as the farm account: the code just runs.</summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }

    /// <summary>
    /// Empty, unlike SharePoint's class, which declares virtual event methods such as
    /// FeatureActivated and FeatureDeactivating.
    /// </summary>
    public class SPFeatureReceiver
    {
    }
}
