/*
 * Changes one HarePoint Analytics policy in the local configuration, using a name and a value
 * given as strings. ProcessRecord matches -name against the constants below and converts -value
 * with the ExtractPolicy overload picked by the target field's type (bool, int or string), or with
 * a dedicated helper, writing into the policies object by reference. The disable and enable names
 * instead add entries to, or remove entries from, the disabled report and site collection arrays;
 * disabling a site collection also removes the analytics site feature from it. When no exception
 * is thrown, Update then saves the configuration. Parse failures throw MLSyntaxException, which is
 * caught and written as an error, so Update is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MAPILab.SharePoint.Statistics.Administration;
using System.Management.Automation;
using Microsoft.SharePoint.Administration;
using System.Xml.Serialization;
using MAPILab.SharePoint.Statistics.Common;
using Microsoft.SharePoint;

namespace HarePoint.Analytics.Utility.Commands
{
    /// <summary>
    /// Set policy
    /// </summary>
    [Command("set-policy", "Set value for HarePoint Analytics policy")]    
    class SetPolicy : CommandBase
    {
        /// <summary>
        /// Each constant is the exact text a user passes as -name. It appears both in the parameter
        /// attribute's list and as a switch case, so adding a policy means adding an entry in both
        /// places plus a branch.
        /// </summary>
        const string showAnalyzeTab = "showanalyzetab";
        const string cacheLimit = "cachelimit";
        const string cacheExpiration = "cacheexpiration";
        const string encryptUserInfo = "encryptuserinfo";
        const string collectAccessDenied = "collectaccessdenied";
        const string securityCacheExpiration = "securitycacheexpiration";
        const string allowModifyReportTemplates = "allowmodifyreporttemplates";
        const string useDataCollectionFiltersOnHttp = "usedatacollectionfiltersonhttp";
        const string useDataCollectionFiltersOnQueueProcessing = "usedatacollectionfiltersonqueueprocessing";
        const string allowForAuthorized = "allowforauthorized";
        const string allowForAnonymous = "allowforanonymous";
        /// <summary>
        /// Each disable/enable pair shares one handler, and a bool argument selects between adding
        /// and removing.
        /// </summary>
        const string disableReport = "disablereport";
        const string enableReport = "enablereport";
        const string disableSiteCollection = "disablesitecollection";
        const string enableSiteCollection = "enablesitecollection";
        const string disableWebApp = "disablewebapp";
        const string enableWebApp = "enablewebapp";
        const string collectDbsForSites = "collectdbsforsites";
        const string exportLinksAsText = "exportlinksastext";
        /// <summary>
        /// The text users type here is enablesocialreports, and it sets the enableSocialReport
        /// field.
        /// </summary>
        const string collectSocialData = "enablesocialreports";
        const string collectWebSizeSql = "collectwebsizesql";
        const string collectWebSize = "collectwebsize";
        /// <summary>
        /// The text users type is exportusewebappasroot, and it sets exportUseWebAppAsRoot.
        /// </summary>
        const string exportRootNode = "exportusewebappasroot";
        const string exportPdfDateFormat = "exportpdfdateformat";
        const string useSecuredExportTree = "usesecuredexporttree";
        const string useWebpartStandartPermission = "usewebpartstandartpermission";
        const string collectNotFoundHits = "collectnotfoundhits";
        const string collectContentTypes = "collectcontenttypes";
        const string collectFileAuthorFromListItem = "collectfileauthorfromlistitem";
        const string siteFeatureOnlyForFarmAdmin = "sitefeatureonlyforfarmadmin";
        /// <summary>
        /// The text is embedfontinpdf (singular font), while the field it sets is embedFontsInPdf.
        /// </summary>
        const string embedFontsInPdf = "embedfontinpdf";
        const string useOldStyleForPdf = "useoldstyleforpdf";
        const string useSubscriptionForExportTree = "usesubscriptionforexporttree";
        const string hidePositiveFilters = "hidepositivefilters";
        const string incrementalCrawler = "incrementalcrawler";
        const string crawlerThreadCount = "crawlerthreadcount";
        const string mailPriority = "mailpriority";
        const string restCacheLimit = "restcachelimit";
        const string collectReportServiceHits = "collectreportservicehits";
        const string skipAdditionalFieldsForMultifarm = "skipadditionalfieldsformultifarm";
        const string encryptAdditionalUserInfo = "encryptadditionaluserinfo";
        const string sessionDuration = "sessionduration";
        const string alternativeColorsForReports = "alternativecolorsforreports";
        const string collectADGroups = "collectadgroups";
        const string fillAreaCharts = "fillareacharts";

        /// <summary>
        /// The string array gives the accepted -name values, in the same order as the constants
        /// above.
        /// </summary>
        [CommandParameter("-name", true, new string[] {
            showAnalyzeTab, 
            cacheLimit, 
            cacheExpiration,
            encryptUserInfo,
            collectAccessDenied,
            securityCacheExpiration,
            allowModifyReportTemplates,
            useDataCollectionFiltersOnHttp,
            useDataCollectionFiltersOnQueueProcessing,
            allowForAuthorized,
            allowForAnonymous,
            disableReport,
            enableReport,
            disableSiteCollection,
            enableSiteCollection,
            disableWebApp,
            enableWebApp,
            collectDbsForSites,
            exportLinksAsText,
            collectSocialData,
            collectWebSizeSql,
            collectWebSize,
            exportRootNode,
            exportPdfDateFormat,
            useSecuredExportTree,
            useWebpartStandartPermission,
            collectNotFoundHits,
            collectContentTypes,
            collectFileAuthorFromListItem,
            siteFeatureOnlyForFarmAdmin,
            embedFontsInPdf,
            useOldStyleForPdf,
            useSubscriptionForExportTree,
            hidePositiveFilters,
            incrementalCrawler,
            crawlerThreadCount,
            mailPriority,
            restCacheLimit,
            collectReportServiceHits,
            skipAdditionalFieldsForMultifarm,
            encryptAdditionalUserInfo,
            sessionDuration,
            alternativeColorsForReports,
            collectADGroups,
            fillAreaCharts
        })]
        public string Name { get; set; }

        /// <summary>
        /// The value is always a string, and its meaning depends on Name. It can be a boolean or
        /// integer parsed to match the target field, free text for string fields, a report id, a
        /// site collection or web application URL, or one of high, low or normal for mail priority.
        /// </summary>
        [CommandParameter("-value", true)]
        public string Value { get; set; }

        /// <summary>
        /// Left empty, so this command writes no start or finish messages.
        /// </summary>
        protected override void BeginProcessing()
        {
        }

        protected override void ProcessRecord()
        {
            // Every branch below changes fields of this policies object in place, either through
            // ref parameters or by replacing its arrays.
            MLPolicies policies = MLConfig.Local.Policies;

            try
            {
                // A C# string switch compares ordinally and is case-sensitive, so for example
                // ShowAnalyzeTab does not match showanalyzetab and falls through to default.
                switch (Name)
                {
                    case showAnalyzeTab:
                        // The compiler picks the ExtractPolicy overload from the field's type. A
                        // bool field goes through bool.TryParse, an int field goes through
                        // int.TryParse, and a string field is copied as given.
                        ExtractPolicy(Value, ref policies.showAnalyzeTab);
                        break;
                    case cacheLimit:
                        ExtractPolicy(Value, ref policies.cacheLimit);
                        break;
                    case cacheExpiration:
                        ExtractPolicy(Value, ref policies.cacheExpiration);
                        break;                   

                    case encryptUserInfo:
                        ExtractPolicy(Value, ref policies.encryptuserinfo);
                        break;
                        
                    case collectAccessDenied:
                        ExtractPolicy(Value, ref policies.collectAccessDenied);
                        break;

                    case securityCacheExpiration:
                        ExtractPolicy(Value, ref policies.securityCacheExpiration);
                        break;

                    case allowModifyReportTemplates:
                        ExtractPolicy(Value, ref policies.allowModifyReportTemplates);
                        break;

                    case useDataCollectionFiltersOnHttp:
                        ExtractPolicy(Value, ref policies.useDataCollectionFiltersOnHTTP);
                        break;

                    case useDataCollectionFiltersOnQueueProcessing:
                        ExtractPolicy(Value, ref policies.useDataCollectionFiltersOnQueueProcessing);
                        break;

                    case allowForAuthorized:
                        ExtractPolicy(Value, ref policies.allowForAuthorized);
                        break;

                    case allowForAnonymous:
                        ExtractPolicy(Value, ref policies.allowForAnonymous);
                        break;

                    case disableReport:
                        // Reports are enabled and disabled by id through a list of disabled ids
                        // rather than a flag. true adds the id, and false removes it.
                        UpdateDisabledReportList(Value, true, policies);
                        break;

                    case enableReport:
                        UpdateDisabledReportList(Value, false, policies);
                        break;

                    case disableSiteCollection:
                        // Site collections are stored by their ID in disabledSiteCollections, and
                        // the URL given here is opened with SPSite to find that ID.
                        UpdateDisabledSiteCollections(Value, true, policies);
                        break;

                    case enableSiteCollection:
                        UpdateDisabledSiteCollections(Value, false, policies);
                        break;

                    case disableWebApp:
                        // Web applications have no list of their own. Every site collection of the
                        // application is added to or removed from the same disabledSiteCollections
                        // array, one at a time.
                        UpdateDisabledWebApps(Value, true, policies);
                        break;

                    case enableWebApp:
                        UpdateDisabledWebApps(Value, false, policies);
                        break;

                    case collectDbsForSites:
                        ExtractPolicy(Value, ref policies.collectContentDbsForSites);
                        break;

                    case exportLinksAsText:
                        ExtractPolicy(Value, ref policies.exportLinkAsText);
                        break;

                    case collectSocialData:
                        ExtractPolicy(Value, ref policies.enableSocialReport);
                        break;

                    case collectWebSizeSql:
                        ExtractPolicy(Value, ref policies.collectWebSizeSql);
                        break;

                    case collectWebSize:
                        ExtractPolicy(Value, ref policies.collectWebSize);
                        break;

                    case exportRootNode:
                        ExtractPolicy(Value, ref policies.exportUseWebAppAsRoot);
                        break;

                    case exportPdfDateFormat:
                        ExtractPolicy(Value, ref policies.exportPdfDateFormat);
                        break;

                    case useSecuredExportTree:
                        ExtractPolicy(Value, ref policies.useSecuredExportTree);
                        break;

                    case useWebpartStandartPermission:
                        ExtractPolicy(Value, ref policies.useWebpartStandartPermission);
                        break;
                    case collectNotFoundHits:
                        ExtractPolicy(Value, ref policies.collectNotFoundHits);
                        break;
                    case collectContentTypes:
                        ExtractPolicy(Value, ref policies.collectContentTypes);
                        break;
                    case collectFileAuthorFromListItem:
                        ExtractPolicy(Value, ref policies.collectFileAuthorFromListItem);
                        break;
                    case siteFeatureOnlyForFarmAdmin:
                        ExtractPolicy(Value, ref policies.siteFeatureOnlyForFarmAdmin);
                        break;
                    case embedFontsInPdf:
                        ExtractPolicy(Value, ref policies.embedFontsInPdf);
                        break;
                    case useOldStyleForPdf:
                        ExtractPolicy(Value, ref policies.useOldStylePdf);
                        break;
                    case useSubscriptionForExportTree:
                        ExtractPolicy(Value, ref policies.useSubscriptionForExportTree);
                        break;
                    case hidePositiveFilters:
                        ExtractPolicy(Value, ref policies.hidePositiveFilters);
                        break;
                    case incrementalCrawler:
                        ExtractPolicy(Value, ref policies.incrementalCrawler);
                        break;
                    case crawlerThreadCount:
                        ExtractPolicy(Value, ref policies.crawlerThreadCount);
                        break;
                    case mailPriority:
                        // Uses SetMailPriority instead of the string ExtractPolicy, which would
                        // accept any text.
                        SetMailPriority(Value, ref policies.mailPriority);
                        break;
                    case restCacheLimit:
                        ExtractPolicy(Value, ref policies.restCacheLimit);
                        break;
                    case collectReportServiceHits:
                        ExtractPolicy(Value, ref policies.collectReportServiceHits);
                        break;
                    case skipAdditionalFieldsForMultifarm:
                        ExtractPolicy(Value, ref policies.skipAdditionalFieldsForMultifarm);
                        break;
                    case encryptAdditionalUserInfo:
                        ExtractPolicy(Value, ref policies.encryptAdditionalUserInfo);
                        break;
                    case sessionDuration:
                        ExtractPolicy(Value, ref policies.sessionDuration);
                        break;
                    case alternativeColorsForReports:
                        ExtractPolicy(Value, ref policies.alternativeColorsForReports);
                        break;
                    case collectADGroups:
                        ExtractPolicy(Value, ref policies.collectADGroups);
                        break;
                    case fillAreaCharts:
                        ExtractPolicy(Value, ref policies.fillAreaCharts);
                        break;
                    default:
                        // An unknown name only prints a message. Execution still reaches Update,
                        // which saves the configuration without any changes.
                        WriteObject("Unknown policy Name");
                        break;
                }

                // Reached only when no branch threw an exception, so a parse or site error leaves
                // the configuration unsaved.
                MLConfig.Local.Update();
            }
            catch (MLSyntaxException e)
            {
                // Thrown by the parse helpers and by the empty-URL check. The error is written and
                // the record ends without rethrowing.
                WriteError(e);
            }
            catch (Exception e)
            {
                // Also catches failures from opening an SPSite, such as a URL that does not
                // resolve to a site collection, and failures from Update itself.
                WriteError(e);
            }
        }

        protected override void EndProcessing()
        {
        }

        /// <summary>
        /// Accepts exactly high, low or normal, with matching case. For example, High throws an
        /// MLSyntaxException whose message lists the allowed words, and the field keeps its old
        /// value.
        /// </summary>
        private static void SetMailPriority(string value, ref string retVal)
        {
            if (value == "high" || value == "low" || value == "normal")
            {
                retVal = value;
            } else
            throw new MLSyntaxException("Only high, low, normal values are available.");
        }

        /// <summary>
        /// bool.TryParse accepts true or false in any letter case, with surrounding whitespace
        /// allowed. Values such as 1 or yes fail and throw MLSyntaxException before the field is
        /// assigned.
        /// </summary>
        private static void ExtractPolicy(string value, ref bool retVal)
        {
            bool parsed;
            if (!bool.TryParse(value, out parsed))
                throw new MLSyntaxException();
            retVal = parsed;
        }

        /// <summary>
        /// Copies the current array into a list, treating null as empty. When disabling, it adds
        /// the id if absent; when enabling, it removes the id if present. It always writes back a
        /// new array, so a null array becomes an empty one even when nothing changes. Example:
        /// starting from [A], disabling B gives [A, B], and then enabling C leaves [A, B].
        /// </summary>
        private void UpdateDisabledReportList(string reportId, bool disable, MLPolicies policies)
        {
            List<string> disabledReports = new List<string>();

            if (policies.disabledReports != null)
                disabledReports.AddRange(policies.disabledReports);

            if (disable && !disabledReports.Contains(reportId))
            {
                disabledReports.Add(reportId);
            }

            if (!disable && disabledReports.Contains(reportId))
            {
                disabledReports.Remove(reportId);
            }

            policies.disabledReports = disabledReports.ToArray();
        }

        /// <summary>
        /// String fields take the value verbatim, with no validation.
        /// </summary>
        private static void ExtractPolicy(string value, ref string retVal)
        {
            retVal = value;
        }

        /// <summary>
        /// int.TryParse accepts an optionally signed whole number. For example, 10 gives 10, while
        /// 10.5 or a number outside the Int32 range fails and throws MLSyntaxException.
        /// </summary>
        private static void ExtractPolicy(string value, ref int retVal)
        {
            int parsed;
            if (!int.TryParse(value, out parsed))
                throw new MLSyntaxException();
            retVal = parsed;
        }

        /// <summary>
        /// Opens the site collection at webAppUrl only to reach its web application, then walks
        /// every site collection of that application. Disabling adds each ID and removes the
        /// feature from that site; enabling removes each ID, so a site collection that was disabled
        /// on its own is also re-enabled. Unlike the single-site variant, there is no empty-URL
        /// check before SPSite is constructed.
        /// </summary>
        private void UpdateDisabledWebApps(string webAppUrl, bool disable, MLPolicies policies)
        {
            List<Guid> disabledSC = new List<Guid>();
            if (policies.disabledSiteCollections != null)
                disabledSC.AddRange(policies.disabledSiteCollections);

            using (var baseSite = new SPSite(webAppUrl))
            {
                foreach (SPSite site in baseSite.WebApplication.Sites)
                {
                    if (disable)
                        DisableSite(disabledSC, site);
                    else
                        if (disabledSC.Contains(site.ID))
                            disabledSC.Remove(site.ID);

                    // Each SPSite handed out by the Sites enumeration is a new object, so it is
                    // disposed inside the loop to release it before the next one is opened.
                    site.Dispose();
                }
            }

            policies.disabledSiteCollections = disabledSC.ToArray();
        }

        /// <summary>
        /// Uses the same copy, update and write-back pattern as the report list, keyed by the ID of
        /// the SPSite opened at siteUrl. An empty or null URL throws MLSyntaxException before any
        /// site is opened.
        /// </summary>
        private void UpdateDisabledSiteCollections(string siteUrl, bool disable, MLPolicies policies)
        {
            List<Guid> disabledSC = new List<Guid>();
            if (policies.disabledSiteCollections != null)
                disabledSC.AddRange(policies.disabledSiteCollections);

            if (String.IsNullOrEmpty(siteUrl))
                throw new MLSyntaxException();

            using (var site = new SPSite(siteUrl))
            {
                if (disable)
                    DisableSite(disabledSC, site);
                else
                    if (disabledSC.Contains(site.ID))
                    disabledSC.Remove(site.ID);
            }

            // Written back even when nothing changed, which replaces a null array with an empty
            // one.
            policies.disabledSiteCollections = disabledSC.ToArray();
        }

        /// <summary>
        /// Acts only on an ID that is not already listed: it adds the ID and then tries to remove
        /// the site feature MLFeaturesIDs.Site15, passing true as the force argument. An already
        /// listed ID is skipped, so its feature is not checked again. Any exception during the
        /// removal is swallowed, so the ID stays listed even if the feature remains active.
        /// </summary>
        private static void DisableSite(List<Guid> disabledSC, SPSite site)
        {
            if (!disabledSC.Contains(site.ID))
            {
                disabledSC.Add(site.ID);

                try
                {
                    Guid featureID = MLFeaturesIDs.Site15;
                        
                    // Remove Analytics Site Feature
                    if (site.Features[featureID] != null)
                        site.Features.Remove(featureID, true);
                }
                catch { }
            }
        }

    }
}
