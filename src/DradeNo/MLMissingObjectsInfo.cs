/*
 * Finds feature activations and web part instances in the farm's content databases that the farm
 * cannot resolve, and deletes them. It reads the content database tables directly over SQL.
 * GetMissingFeatures and GetMissingWebParts each return a dictionary keyed by id, with one
 * reference object per id that gathers every location where that id occurs. The keys of those
 * dictionaries are what the Remove methods delete. ReportMissingObjects runs both scans over every
 * database from GetDatabases and renders one table. Each method opens its own connection from the
 * database's connection string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using MAPILab.SharePoint.CleanMissingDependencies.ItemReferences;
using Microsoft.SharePoint.Administration;

namespace DradeNo
{
    /// <summary>
    /// Finds, in the farm's content databases, activated features whose definition the farm lacks
    /// and web parts whose type cannot be loaded, and removes them.
    /// </summary>
    static class MLMissingObjectsInfo
    {
        /// <summary>
        /// Flattens the content databases of every web application in the content service into one
        /// list.
        /// </summary>
        public static List<SPContentDatabase> GetDatabases()
        {
            List<SPContentDatabase> result = new List<SPContentDatabase>();
            foreach (SPWebApplication webApp in SPWebService.ContentService.WebApplications)
            {
                foreach (SPContentDatabase database in webApp.ContentDatabases)
                {
                    result.Add(database);
                }
            }
            return result;
        }

        /// <summary>
        /// Features activated in the database whose id no feature definition of the farm has,
        /// keyed by feature id; each names the webs (server-relative URLs) it is activated on.
        /// </summary>
        public static Dictionary<Guid, FeatureReference> GetMissingFeatures(SPContentDatabase database)
        {
            // Definition ids go into a set, so each Features row is checked with a single lookup.
            HashSet<Guid> definitions = new HashSet<Guid>(SPFarm.Local.FeatureDefinitions.Select(d => d.Id));
            Dictionary<Guid, FeatureReference> result = new Dictionary<Guid, FeatureReference>();
            using (SqlConnection connection = new SqlConnection(database.DatabaseConnectionString))
            {
                connection.Open();
                // webUrls maps every web id to its URL; siteUrls maps a site id to the URL of its
                // root web only.
                Dictionary<Guid, string> webUrls = new Dictionary<Guid, string>();
                Dictionary<Guid, string> siteUrls = new Dictionary<Guid, string>();
                using (SqlCommand cmd = new SqlCommand("SELECT [Id], [SiteId], [ParentWebId], [FullUrl] FROM [dbo].[Webs]", connection))
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // FullUrl gets a leading slash, so "sites/hr" becomes "/sites/hr".
                        string url = "/" + reader.GetString(3);
                        webUrls[reader.GetGuid(0)] = url;
                        // A row with no parent web is a root web, and its URL stands for the whole
                        // site collection.
                        if (reader.IsDBNull(2))
                        {
                            siteUrls[reader.GetGuid(1)] = url;
                        }
                    }
                }
                using (SqlCommand cmd = new SqlCommand("SELECT [SiteId], [WebId], [FeatureId] FROM [dbo].[Features]", connection))
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Guid featureId = reader.GetGuid(2);
                        if (definitions.Contains(featureId))
                        {
                            continue;
                        }
                        // Site collection features have an empty WebId and are named by the
                        // site's root web.
                        Guid webId = reader.GetGuid(1);
                        Guid key = webId == Guid.Empty ? reader.GetGuid(0) : webId;
                        string url;
                        // The dictionary is chosen by the same test as the key. An activation
                        // whose web or site is not in the Webs table is located by its GUID text
                        // instead.
                        if (!(webId == Guid.Empty ? siteUrls : webUrls).TryGetValue(key, out url))
                        {
                            url = key.ToString();
                        }
                        FeatureReference reference;
                        // Rows are grouped by feature id. A feature active on three webs yields
                        // one reference with three locations.
                        if (!result.TryGetValue(featureId, out reference))
                        {
                            reference = new FeatureReference(featureId);
                            result.Add(featureId, reference);
                        }
                        reference.Locations.Add(url);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Web parts whose type (tp_Class, tp_Assembly) cannot be loaded, keyed by web part type
        /// id; each names the pages it is on.
        /// </summary>
        public static Dictionary<Guid, WebPartReference> GetMissingWebParts(SPContentDatabase database)
        {
            Dictionary<Guid, WebPartReference> result = new Dictionary<Guid, WebPartReference>();
            using (SqlConnection connection = new SqlConnection(database.DatabaseConnectionString))
            using (SqlCommand cmd = new SqlCommand("SELECT wp.[tp_WebPartTypeId], wp.[tp_Class], wp.[tp_Assembly], d.[DirName], d.[LeafName] FROM [dbo].[AllWebParts] wp LEFT JOIN [dbo].[AllDocs] d ON d.[Id] = wp.[tp_PageUrlID] WHERE wp.[tp_WebPartTypeId] IS NOT NULL", connection))
            {
                connection.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // With an assembly the name becomes assembly-qualified, so class "N.Part"
                        // and assembly "A" give "N.Part, A". Without an assembly it is just
                        // "N.Part", which Type.GetType searches for only in the calling assembly
                        // and mscorlib.
                        string typeName = reader.IsDBNull(2) ? reader.GetString(1) : reader.GetString(1) + ", " + reader.GetString(2);
                        // Web parts whose type resolves are skipped; only unresolvable types are
                        // collected.
                        if (TypeLoads(typeName))
                        {
                            continue;
                        }
                        Guid typeId = reader.GetGuid(0);
                        WebPartReference reference;
                        if (!result.TryGetValue(typeId, out reference))
                        {
                            reference = new WebPartReference(typeId, typeName);
                            result.Add(typeId, reference);
                        }
                        // The LEFT JOIN leaves LeafName null when no page row matches, and that
                        // location is shown as N/A; otherwise it becomes "/DirName/LeafName".
                        reference.Locations.Add(reader.IsDBNull(4) ? CommonStrings.NA : string.Format("/{0}/{1}", reader.GetString(3), reader.GetString(4)));
                    }
                }
            }
            return result;
        }

        public static void RemoveMissingFeatures(SPContentDatabase database, Dictionary<Guid, FeatureReference> features)
        {
            // Every Features row with a collected id is deleted, across all sites and webs in this
            // database, not only the listed locations.
            DeleteRows(database, "DELETE FROM [dbo].[Features] WHERE [FeatureId] = @id", features.Keys);
        }

        public static void RemoveMissingWebparts(SPContentDatabase database, Dictionary<Guid, WebPartReference> webParts)
        {
            // Every web part instance with a collected type id is deleted from the page tables of
            // this database.
            DeleteRows(database, "DELETE FROM [dbo].[AllWebParts] WHERE [tp_WebPartTypeId] = @id", webParts.Keys);
        }

        public static string ReportMissingObjects()
        {
            DataTable table = new DataTable("MissingObjects");
            table.Columns.Add(CommonStrings.MissTblDatabase);
            table.Columns.Add(CommonStrings.MissTblType);
            table.Columns.Add(CommonStrings.MissTblName);
            // Each database is scanned in turn, so the report covers the whole farm.
            foreach (SPContentDatabase database in GetDatabases())
            {
                foreach (FeatureReference feature in GetMissingFeatures(database).Values)
                {
                    table.Rows.Add(database.Name, CommonStrings.MissFeature, feature.ToString());
                }
                foreach (WebPartReference webPart in GetMissingWebParts(database).Values)
                {
                    table.Rows.Add(database.Name, CommonStrings.MissWebpart, webPart.ToString());
                }
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}:{1}", "Missing features and web parts", Environment.NewLine);
            sb.Append(Helper.DataTableToFormattedString(table));
            return sb.ToString();
        }

        /// <summary>
        /// A type that cannot be found, or whose assembly cannot be loaded, counts as missing.
        /// </summary>
        private static bool TypeLoads(string typeName)
        {
            try
            {
                // Passing false only suppresses the type-not-found case. A load failure of an
                // assembly that is found can still throw, and the catch treats that as missing
                // too.
                return Type.GetType(typeName, false) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void DeleteRows(SPContentDatabase database, string sql, IEnumerable<Guid> ids)
        {
            using (SqlConnection connection = new SqlConnection(database.DatabaseConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, connection))
            {
                connection.Open();
                // One parameter is created and only its value changes per id. Each id runs as its
                // own statement, so deletes made before a failure stay done.
                SqlParameter id = cmd.Parameters.Add("@id", SqlDbType.UniqueIdentifier);
                // With no ids the connection is opened and no statement runs.
                foreach (Guid value in ids)
                {
                    id.Value = value;
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
