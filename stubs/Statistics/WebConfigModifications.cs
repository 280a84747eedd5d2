// Stand-in for the analytics add-on's web.config modifications: each type adds its entries to a web service's collection.
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.SharePoint.Administration;

namespace MAPILab.SharePoint.Statistics.WebConfigModifications
{
    internal static class MLWebConfig
    {
        internal const string Owner = "MAPILabStatistics";
        internal const string StatisticsAssembly = "MAPILab.SfenmeBex.Statistics, Version=15.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c";
        internal const string ReportsAssembly = "MAPILab.SfenmeBex.Statistics.Reports, Version=15.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c";
        internal const string Modules = "configuration/system.webServer/modules";
        internal const string SafeControls = "configuration/SfenmeBex/SafeControls";
        internal const string StaticContent = "configuration/system.webServer/staticContent";

        /// <summary>Adds a child node entry of the add-on unless the collection has it already.</summary>
        internal static void Ensure(Collection<SPWebConfigModification> modifications, string path, string name, string value, uint sequence = 0)
        {
            if (modifications.Any(m => m.Owner == Owner && m.Path == path && m.Name == name))
            {
                return;
            }
            modifications.Add(new SPWebConfigModification(name, path)
            {
                Owner = Owner,
                Sequence = sequence,
                Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode,
                Value = value,
            });
        }

        internal static void SafeControl(Collection<SPWebConfigModification> modifications, string ns)
        {
            Ensure(modifications, SafeControls,
                string.Format("SafeControl[@Assembly='{0}'][@Namespace='{1}'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']", ReportsAssembly, ns),
                string.Format("<SafeControl Assembly=\"{0}\" Namespace=\"{1}\" TypeName=\"*\" Safe=\"True\" AllowRemoteDesigner=\"True\" />", ReportsAssembly, ns));
        }

        internal static void Module(Collection<SPWebConfigModification> modifications, string name, string type)
        {
            Ensure(modifications, Modules,
                string.Format("add[@name='{0}'][@type='{1}']", name, type),
                string.Format("<add name=\"{0}\" type=\"{1}\" />", name, type));
        }
    }

    /// <summary>The module that collects the hits.</summary>
    public static class MLHttpModuleConfig
    {
        public static void Deploy(Collection<SPWebConfigModification> modifications)
        {
            MLWebConfig.Module(modifications, "MAPILabStatisticCollector", "MAPILab.SfenmeBex.Statistics.WebAnalytics.MLHttpModule, " + MLWebConfig.StatisticsAssembly);
        }
    }

    /// <summary>The charting controls' handler module.</summary>
    public static class MLASPxHttpHandlerModuleModificator
    {
        public static void Deploy(Collection<SPWebConfigModification> modifications)
        {
            MLWebConfig.Module(modifications, "ASPxHttpHandlerModuleAnalytics2010",
                "DevExpress.Web.ASPxClasses.ASPxHttpHandlerModule, DevExpress.Web.v12.2, Version=12.2.12.0, Culture=neutral, PublicKeyToken=2f4ea0c38f03a409");
        }
    }

    /// <summary>The reports assembly among the assemblies pages compile against.</summary>
    public static class MLCompilationAssembliesModificator
    {
        public static void Deploy(Collection<SPWebConfigModification> modifications)
        {
            MLWebConfig.Ensure(modifications, "configuration/system.web/compilation/assemblies",
                string.Format("add[@assembly='{0}']", MLWebConfig.ReportsAssembly),
                string.Format("<add assembly=\"{0}\" />", MLWebConfig.ReportsAssembly));
        }
    }

    /// <summary>The session state module the report pages need.</summary>
    public static class MLSessionStateModificator
    {
        public static void Deploy(Collection<SPWebConfigModification> modifications)
        {
            MLWebConfig.Module(modifications, "Session", "System.Web.SessionState.SessionStateModule");
        }
    }

    /// <summary>The report pages' controls as safe controls.</summary>
    public static class MLSafeControlsModificator
    {
        public static void Deploy(Collection<SPWebConfigModification> modifications)
        {
            foreach (string ns in new[] { "UI.Controls.BreadCrumb", "UI.Controls.MetaInfo", "UI.Controls.Menu", "UI.Controls.Grid", "UI" })
            {
                MLWebConfig.SafeControl(modifications, "MAPILab.SfenmeBex.Statistics.Reports." + ns);
            }
        }
    }

    /// <summary>The dashboard's web parts as safe controls.</summary>
    public static class MLCustomizableDashboardModificator
    {
        public static void Deploy(Collection<SPWebConfigModification> modifications)
        {
            MLWebConfig.SafeControl(modifications, "MAPILab.SfenmeBex.Statistics.Reports.WebParts");
        }
    }

    /// <summary>The web font types, each removed first so that the MIME map is not declared twice.</summary>
    public static class MLFontsModificator
    {
        public static void Deploy(Collection<SPWebConfigModification> modifications)
        {
            uint sequence = 0;
            foreach (var font in new[] { new { Extension = ".woff", Mime = "application/x-font-woff" }, new { Extension = ".woff2", Mime = "application/font-woff2" } })
            {
                MLWebConfig.Ensure(modifications, MLWebConfig.StaticContent, string.Format("remove[@fileExtension='{0}']", font.Extension),
                    string.Format("<remove fileExtension=\"{0}\" />", font.Extension), sequence++);
                MLWebConfig.Ensure(modifications, MLWebConfig.StaticContent, string.Format("mimeMap[@fileExtension='{0}'][@mimeType='{1}']", font.Extension, font.Mime),
                    string.Format("<mimeMap fileExtension=\"{0}\" mimeType=\"{1}\" />", font.Extension, font.Mime), sequence++);
            }
        }
    }
}
