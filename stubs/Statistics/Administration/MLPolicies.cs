// Stand-in for the analytics add-on's farm policies and its report security data types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MAPILab.SharePoint.Statistics.Administration.Policy;
using Microsoft.SharePoint.Administration;

namespace MAPILab.SharePoint.Statistics.Administration
{
    /// <summary>The farm-wide policies; each public field is one policy (set-policy, get-policies, config export).</summary>
    public class MLPolicies
    {
        [Persisted] public bool showAnalyzeTab = true;
        [Persisted] public int cacheLimit = 100;
        [Persisted] public int cacheExpiration = 60;
        [Persisted] public int securityCacheExpiration = 30;
        [Persisted] public bool encryptuserinfo;
        [Persisted] public bool collectAccessDenied;
        [Persisted] public bool allowModifyReportTemplates = true;
        [Persisted] public bool useDataCollectionFiltersOnHTTP = true;
        [Persisted] public bool useDataCollectionFiltersOnQueueProcessing;
        [Persisted] public bool allowForAuthorized = true;
        [Persisted] public bool allowForAnonymous;
        [Persisted] public string[] disabledReports = new string[0];
        [Persisted] public Guid[] disabledSiteCollections = new Guid[0];
        [Persisted] public bool collectContentDbsForSites;
        [Persisted] public bool exportLinkAsText;
        [Persisted] public bool enableSocialReport;
        [Persisted] public bool collectWebSizeSql;
        [Persisted] public bool collectWebSize;
        [Persisted] public bool exportUseWebAppAsRoot;
        [Persisted] public string exportPdfDateFormat = "dd.MM.yyyy";
        [Persisted] public bool useSecuredExportTree;
        [Persisted] public bool useWebpartStandartPermission;
        [Persisted] public bool collectNotFoundHits;
        [Persisted] public bool collectContentTypes;
        [Persisted] public bool collectFileAuthorFromListItem;
        [Persisted] public bool siteFeatureOnlyForFarmAdmin;
        [Persisted] public bool embedFontsInPdf = true;
        [Persisted] public bool useOldStylePdf;
        [Persisted] public bool useSubscriptionForExportTree;
        [Persisted] public bool hidePositiveFilters;
        [Persisted] public bool incrementalCrawler = true;
        [Persisted] public int crawlerThreadCount = 4;
        [Persisted] public string mailPriority = "normal";
        [Persisted] public int restCacheLimit = 50;
        [Persisted] public bool collectReportServiceHits;
        [Persisted] public bool skipAdditionalFieldsForMultifarm;
        [Persisted] public bool encryptAdditionalUserInfo;
        [Persisted] public int sessionDuration = 30;
        [Persisted] public bool alternativeColorsForReports;
        [Persisted] public bool collectADGroups;
        [Persisted] public bool fillAreaCharts;
        [Persisted] public MLReportSecurityDataTypeCollection reportSecurityDataTypeCollection = new MLReportSecurityDataTypeCollection();
    }
}

namespace MAPILab.SharePoint.Statistics.Administration.Policy
{
    /// <summary>A kind of personal data that reports may hide; Value true hides it.</summary>
    public class MLReportSecurityDataType
    {
        [Persisted]
        private string m_Command;
        [Persisted]
        private string m_DisplayName;
        [Persisted]
        private bool m_Value;

        private MLReportSecurityDataType()
        {
        }

        internal MLReportSecurityDataType(string command, string displayName)
        {
            m_Command = command;
            m_DisplayName = displayName;
        }

        public string Command => m_Command;

        public string DisplayName => m_DisplayName;

        public bool Value { get => m_Value; set => m_Value = value; }
    }

    public class MLReportSecurityDataTypeCollection : IEnumerable<MLReportSecurityDataType>
    {
        /// <summary>The data types the add-on knows (command, display name); DradeNo's Additional.xml lists the same.</summary>
        internal static readonly string[,] Known =
        {
            { "userlogins", "User logins" },
            { "usernames", "User names" },
            { "emails", "E-mail addresses" },
            { "ipaddresses", "IP addresses" },
            { "searchqueries", "Search queries" },
            { "referrers", "Referrer URLs" },
        };

        [Persisted]
        private List<MLReportSecurityDataType> m_Items = new List<MLReportSecurityDataType>();

        public MLReportSecurityDataTypeCollection()
        {
            AddMissing();
        }

        /// <summary>Adds the known data types the collection lacks (not hidden); true when it added any.</summary>
        internal bool AddMissing()
        {
            int count = m_Items.Count;
            for (int i = 0; i < Known.GetLength(0); i++)
            {
                if (!m_Items.Any(t => t.Command == Known[i, 0]))
                {
                    m_Items.Add(new MLReportSecurityDataType(Known[i, 0], Known[i, 1]));
                }
            }
            return m_Items.Count != count;
        }

        /// <summary>The data type of that display name (case-insensitive); throws when there is none.</summary>
        public MLReportSecurityDataType GetByDisplayName(string displayName)
        {
            return m_Items.FirstOrDefault(t => string.Equals(t.DisplayName, displayName?.Trim(), StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("Unknown report security data type: " + displayName);
        }

        public IEnumerator<MLReportSecurityDataType> GetEnumerator() => m_Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
