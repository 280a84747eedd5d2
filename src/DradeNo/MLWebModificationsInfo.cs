/*
 * Lists, reports, removes and redeploys the web.config modification entries that a SharePoint
 * farm's content and central administration web services hold under one owner value. Reading
 * filters a service's WebConfigModifications collection by owner, and the table and report merge
 * both services' entries into rows of service, path and name. Every change follows the same order:
 * alter the collection, call Update on the service to persist it, then pass the service to
 * ApplyWebConfigModifications. Deployment looks up modificator types by name in the assembly that
 * holds MLConfig and calls each one's static Deploy on the live collection. WebConfInfo carries a
 * selected entry's identity for removal by selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using MAPILab.SharePoint.Statistics.Administration;
using MAPILab.SharePoint.Statistics.Utils;
using MAPILab.SharePoint.Statistics.FeatureReceivers;
using Microsoft.SharePoint.Administration;
using System.Data;
using System.Reflection;

namespace DradeNo
{
    class MLWebModificationsInfo
    {
        /// <summary>
        /// Entries are matched by exact, case-sensitive string equality with this value. Because it
        /// is a public static field, changing it changes which entries every method here lists,
        /// removes or reports.
        /// </summary>
        public static string owner = "MAPILabStatistics";


        /// <summary>
        /// Copies the matching entries into a new list rather than returning a filtered view. The
        /// removal methods below loop over this copy while removing from the service's own
        /// collection.
        /// </summary>
        private  static List<SPWebConfigModification> GetMLWebModifications
            (SPWebService webService)
        {
            List<SPWebConfigModification> webMods =
                new List<SPWebConfigModification>();
            foreach (SPWebConfigModification mod in
                webService.WebConfigModifications)
            {
                if (mod.Owner == owner)
                {
                    webMods.Add(mod);
                }
            }
            return webMods;
        }

        /// <summary>
        /// Puts a space, a newline and a space after each name, so names A and B give "A \n B \n ".
        /// An empty list gives an empty string.
        /// </summary>
        public static string GetMLWebModsString(List<SPWebConfigModification> webMods)
        {
            string result = string.Empty;
            foreach (SPWebConfigModification item in webMods)
            {
                result += item.Name + " \n ";
            }
            return result;
        }

        public static List<SPWebConfigModification> GetMLWebModsForContent()
        {
            return GetMLWebModifications(SPWebService.ContentService);
        }


        public static List<SPWebConfigModification> GetMLWebModsForAdministration()
        {
            return GetMLWebModifications(SPWebService.AdministrationService);
        }

        /// <summary>
        /// Returns what Remove returns, which is false when the entry isn't in the collection.
        /// Update and apply still run in that case.
        /// </summary>
        public static bool DeleteWebModFromContent(SPWebConfigModification spWebConfMod)
        {
            return DeleteWebMod(SPWebService.ContentService, spWebConfMod);
        }

        public static bool DeleteWebModFromAdministration(SPWebConfigModification spWebConfMod)
        {
            return DeleteWebMod(SPWebService.AdministrationService, spWebConfMod);
        }

        /// <summary>
        /// Removes the entry, persists it with Update, then applies the changes, as the other
        /// removal paths here do.
        /// </summary>
        private static bool DeleteWebMod(SPWebService webService, SPWebConfigModification spWebConfMod)
        {
            bool result = webService.WebConfigModifications.Remove(spWebConfMod);
            webService.Update();
            MLStatisticsUtils.ApplyWebConfigModifications(webService);
            return result;
        }

        /// <summary>
        /// Column names come from CommonStrings, and the first column holds a label for the service
        /// rather than the service object. All content rows come before all administration rows.
        /// With no owned entries the table has its three columns and no rows.
        /// </summary>
        public static DataTable GetWebModsDataTable()
        {
            DataTable webMods = new DataTable("WebModifications");
            webMods.Columns.Add(CommonStrings.WebModTblWebService);
            webMods.Columns.Add(CommonStrings.WebModTblPath);
            webMods.Columns.Add(CommonStrings.WebModTblName);
            //Content web App
            foreach (SPWebConfigModification webMod in GetMLWebModsForContent())
            {
                DataRow drow = webMods.NewRow();
                drow[CommonStrings.WebModTblWebService] = CommonStrings.WebModContent;
                drow[CommonStrings.WebModTblPath] = webMod.Path;
                drow[CommonStrings.WebModTblName] = webMod.Name;
                webMods.Rows.Add(drow);
            }
            //Admin Web APp
            foreach (SPWebConfigModification webMod in GetMLWebModsForAdministration())
            {
                DataRow drow = webMods.NewRow();
                drow[CommonStrings.WebModTblWebService] = CommonStrings.WebModAdministration;
                drow[CommonStrings.WebModTblPath] = webMod.Path;
                drow[CommonStrings.WebModTblName] = webMod.Name;
                webMods.Rows.Add(drow);
            }
            return webMods;
        }


        /// <summary>
        /// Deploys to the administration service first and then the content service. Each service
        /// is updated and applied on its own, so a failure on the content service leaves the
        /// administration changes in place.
        /// </summary>
        public static void DeployAllWebModifications()
        {
            DeployWebConfigModificationsCust(SPWebService.AdministrationService);
            DeployWebConfigModificationsCust(SPWebService.ContentService);
        }

        /// <summary>
        /// Removes every owned entry from both services in the same order as deployment. An empty
        /// list on either service still triggers Update and apply there.
        /// </summary>
        public static void RetractAllWebModifications()
        {
            DeleteMapilabModificationsCust(SPWebService.AdministrationService);
            DeleteMapilabModificationsCust(SPWebService.ContentService);
        }

        private static void DeployWebModifications(SPWebService webService)
        {
            Type recType = typeof(MLStatFarmFeatureReceiver);
            recType.GetMethod("AddWebConfigModifications",
                BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(recType, new object[] { webService });
        }

        private static void RetractWebModifications(SPWebService webService)
        {
            Type recType = typeof(MLStatFarmFeatureReceiver);
            recType.GetMethod("RemoveWebConfigModifications",
                BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(recType, new object[] { webService });
        }


        /// <summary>
        /// Puts a heading line before the text form of the table built above. The console report
        /// path calls this for its web.config section.
        /// </summary>
        public static string ReportWebModifications()
        {
            StringBuilder builder = new StringBuilder();            
            builder.AppendFormat("{0}:{1}", "Web.congig modifications", Environment.NewLine);
            builder.Append(Helper.DataTableToFormattedString(GetWebModsDataTable()));
            return builder.ToString();
        }

        /// <summary>
        /// Loops over the filtered copy, so removing from the service collection inside the loop
        /// does not disturb the enumeration.
        /// </summary>
        private static void DeleteMapilabModificationsCust(SPWebService service)
        {
            foreach (SPWebConfigModification webConfigMod in GetMLWebModifications(service))
            {
                service.WebConfigModifications.Remove(webConfigMod);
            }
            service.Update();
            MLStatisticsUtils.ApplyWebConfigModifications(service);
        }

        /// <summary>
        /// Deploys the seven modificators in this fixed order, then updates and applies once so a
        /// single apply covers all of them. If any lookup or Deploy call throws, Update is not
        /// reached.
        /// </summary>
        private static void DeployWebConfigModificationsCust(SPWebService service)
        {
            DeployMlWebConfig("MAPILab.SharePoint.Statistics.WebConfigModifications.MLHttpModuleConfig", service);
            DeployMlWebConfig("MAPILab.SharePoint.Statistics.WebConfigModifications.MLASPxHttpHandlerModuleModificator", service);
            DeployMlWebConfig("MAPILab.SharePoint.Statistics.WebConfigModifications.MLCompilationAssembliesModificator", service);
            DeployMlWebConfig("MAPILab.SharePoint.Statistics.WebConfigModifications.MLSessionStateModificator", service);
            DeployMlWebConfig("MAPILab.SharePoint.Statistics.WebConfigModifications.MLSafeControlsModificator", service);
            DeployMlWebConfig("MAPILab.SharePoint.Statistics.WebConfigModifications.MLCustomizableDashboardModificator", service);
            DeployMlWebConfig("MAPILab.SharePoint.Statistics.WebConfigModifications.MLFontsModificator", service);
            service.Update();
            MLStatisticsUtils.ApplyWebConfigModifications(service);
        }

        /// <summary>
        /// If typeName isn't found, GetType returns null and the chained GetMethod call throws.
        /// Exceptions thrown inside Deploy reach the caller wrapped in a TargetInvocationException.
        /// Deploy receives the collection itself, so whatever it adds lands directly in the
        /// service's collection.
        /// </summary>
        private static void DeployMlWebConfig(string typeName, SPWebService service)
        {
            Assembly assemb = Assembly.GetAssembly(typeof(MAPILab.SharePoint.Statistics.Administration.MLConfig));
            Type typ = assemb.GetType(typeName);
            typ.GetMethod("Deploy", BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[] { service.WebConfigModifications });
        }

        /// <summary>
        /// Matches each selection against owned entries on name, path and owner together, so a
        /// selection whose Owner differs from the owner field never matches. Selections that match
        /// nothing are ignored. A service is updated and applied only if at least one Remove call
        /// ran on it.
        /// </summary>
        public static void RetractSelectedWebConfigMods(List<WebConfInfo> selected)
        {
            SPWebService admS = SPWebService.AdministrationService;
            SPWebService cntS = SPWebService.ContentService;

            List<SPWebConfigModification> cntModifications = GetMLWebModifications(cntS);
            List<SPWebConfigModification> admModifications = GetMLWebModifications(admS);

            bool changedCnt = false;
            bool changedAdm = false;

            
            foreach (WebConfInfo webConfInfo in selected)
            {
                // IsContent picks the content service; false means the administration service.
                if (webConfInfo.IsContent)
                {
                    foreach (var webMod in cntModifications)
                    {
                        if (webMod.Name == webConfInfo.Name && webMod.Path == webConfInfo.Path && webMod.Owner == webConfInfo.Owner)
                        {
                            cntS.WebConfigModifications.Remove(webMod);
                            changedCnt = true;
                        }
                    }
                }
                else
                {
                    foreach (var webMod in admModifications)
                    {
                        if (webMod.Name == webConfInfo.Name && webMod.Path == webConfInfo.Path && webMod.Owner == webConfInfo.Owner)
                        {
                            admS.WebConfigModifications.Remove(webMod);
                            changedAdm = true;
                        }
                    }
                }
            }

            // Skipping Update and apply for an unchanged service leaves that service untouched
            // when the selection named only the other one.
            if (changedCnt)
            {
                cntS.Update();
                MLStatisticsUtils.ApplyWebConfigModifications(cntS);
            }
            if (changedAdm)
            {
                admS.Update();
                MLStatisticsUtils.ApplyWebConfigModifications(admS);
            }
        }


    }




    /// <summary>
    /// Identifies one entry for RetractSelectedWebConfigMods. All four properties take part in
    /// matching.
    /// </summary>
    public class WebConfInfo
    {
        public bool IsContent { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
        public string Owner { get; set; }
    } 
}
