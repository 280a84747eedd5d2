/*
 * Holds fixed lookup tables for three SfenmeBex releases labelled 2010, 2013 and 2016. The tables
 * cover relative assembly file paths in the global assembly cache layout, XPath locators for
 * configuration nodes, resource file names, solution package names and feature names. Members with
 * a year suffix differ mainly in the version number inside their strings. The charting paths,
 * resource names and feature names have no suffix, and one copy of each serves all three releases.
 * Nothing is computed: every value is a literal set once when the class is first used.
 */
using System;

namespace DradeNo {
    /// <summary>
    /// Static and internal, so the tables are reached through the type name and only from inside
    /// this assembly. Readonly stops the fields from being reassigned but not the array elements
    /// from being changed, so callers must treat the contents as fixed.
    /// </summary>
    internal static class MLInstallationVars
    {
        public static readonly string[] mlAssembliesPath2013 = new string[] { 
            "MAPILab.SfenmeBex.Statistics\\v4.0_15.0.0.0__82cc22a2ea23196c\\MAPILab.SfenmeBex.Statistics.dll",
            "MAPILab.SfenmeBex.Statistics.Reports\\v4.0_15.0.0.0__82cc22a2ea23196c\\MAPILab.SfenmeBex.Statistics.Reports.dll"
        };

        public static readonly string[] mlAssembliesPath2010 = new string[] {
            "MAPILab.SfenmeBex.Statistics\\14.0.0.0__82cc22a2ea23196c\\MAPILab.SfenmeBex.Statistics.dll",
            "MAPILab.SfenmeBex.Statistics.Reports\\14.0.0.0__82cc22a2ea23196c\\MAPILab.SfenmeBex.Statistics.Reports.dll"
        };

        public static readonly string[] mlAssembliesPath2016 = new string[] {
            "MAPILab.SfenmeBex.Statistics\\v4.0_16.0.0.0__82cc22a2ea23196c\\MAPILab.SfenmeBex.Statistics.dll",
            "MAPILab.SfenmeBex.Statistics.Reports\\v4.0_16.0.0.0__82cc22a2ea23196c\\MAPILab.SfenmeBex.Statistics.Reports.dll"
        };

        /// <summary>
        /// The charting assemblies are listed once for every SfenmeBex version, and all use the
        /// pre-.NET 4 folder layout without the "v4.0_" prefix, so they sit under the older GAC
        /// root even on farms whose add-on assemblies live in the .NET 4 GAC.
        /// </summary>
        public static readonly string[] devExpAssembliesPath = new string[] {
            "DevExpress.Charts.v12.2.Core\\12.2.12.0__2f4ea0c38f03a409\\DevExpress.Charts.v12.2.Core.dll",
            "DevExpress.Data.v12.2\\12.2.12.0__2f4ea0c38f03a409\\DevExpress.Data.v12.2.dll",
            "DevExpress.Printing.v12.2.Core\\12.2.12.0__2f4ea0c38f03a409\\DevExpress.Printing.v12.2.Core.dll",
            "DevExpress.Utils.v12.2\\12.2.12.0__2f4ea0c38f03a409\\DevExpress.Utils.v12.2.dll",
            "DevExpress.Web.v12.2\\12.2.12.0__2f4ea0c38f03a409\\DevExpress.Web.v12.2.dll",
            "DevExpress.Xpo.v12.2\\12.2.12.0__2f4ea0c38f03a409\\DevExpress.Xpo.v12.2.dll",
            "DevExpress.Xpo.v12.2.Web\\12.2.12.0__2f4ea0c38f03a409\\DevExpress.Xpo.v12.2.Web.dll",
            "DevExpress.XtraCharts.v12.2\\12.2.12.0__2f4ea0c38f03a409\\DevExpress.XtraCharts.v12.2.dll",
            "DevExpress.XtraCharts.v12.2.Web\\12.2.12.0__2f4ea0c38f03a409\\DevExpress.XtraCharts.v12.2.Web.dll",
            "DevExpress.XtraEditors.v12.2\\12.2.12.0__2f4ea0c38f03a409\\DevExpress.XtraEditors.v12.2.dll",
            "DevExpress.XtraPrinting.v12.2\\12.2.12.0__2f4ea0c38f03a409\\DevExpress.XtraPrinting.v12.2.dll",
            "DevExpress.XtraReports.v12.2\\12.2.12.0__2f4ea0c38f03a409\\DevExpress.XtraReports.v12.2.dll"
        };

        public static readonly string[] webConfigModifications2010 = new string[] {
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=14.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.WebParts'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=14.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI.Controls.BreadCrumb'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=14.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI.Controls.MetaInfo'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=14.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI.Controls.Menu'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=14.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI.Controls.Grid'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=14.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/system.webServer/modules/add[@name='ASPxHttpHandlerModuleAnalytics2010'][@type='DevExpress.Web.ASPxClasses.ASPxHttpHandlerModule, DevExpress.Web.v12.2, Version=12.2.12.0, Culture=neutral, PublicKeyToken=2f4ea0c38f03a409']",
            "/configuration/system.webServer/modules/add[@name='MAPILabStatisticCollector'][@type='MAPILab.SfenmeBex.Statistics.WebAnalytics.MLHttpModule, MAPILab.SfenmeBex.Statistics, Version=14.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c']",
            "/configuration/system.web/compilation/assemblies/add[@assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=14.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c']",
            "/configuration/system.webServer/modules/add[@name='Session'][@type='System.Web.SessionState.SessionStateModule']"
        };

        public static readonly string[] webConfigModifications2013 = new string[] {
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=15.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.WebParts'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=15.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI.Controls.BreadCrumb'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=15.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI.Controls.MetaInfo'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=15.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI.Controls.Menu'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=15.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI.Controls.Grid'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=15.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/system.webServer/modules/add[@name='ASPxHttpHandlerModuleAnalytics2010'][@type='DevExpress.Web.ASPxClasses.ASPxHttpHandlerModule, DevExpress.Web.v12.2, Version=12.2.12.0, Culture=neutral, PublicKeyToken=2f4ea0c38f03a409']",
            "/configuration/system.webServer/modules/add[@name='MAPILabStatisticCollector'][@type='MAPILab.SfenmeBex.Statistics.WebAnalytics.MLHttpModule, MAPILab.SfenmeBex.Statistics, Version=15.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c']",
            "/configuration/system.web/compilation/assemblies/add[@assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=15.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c']",
            "/configuration/system.webServer/modules/add[@name='Session'][@type='System.Web.SessionState.SessionStateModule']",
            "/configuration/system.webServer/staticContent/remove[@fileExtension='.woff']",
            "/configuration/system.webServer/staticContent/mimeMap[@fileExtension='.woff'][@mimeType='application/x-font-woff']",
            "/configuration/system.webServer/staticContent/remove[@fileExtension='.woff2']",
            "/configuration/system.webServer/staticContent/mimeMap[@fileExtension='.woff2'][@mimeType='application/font-woff2']"
        };

        public static readonly string[] webConfigModifications2016 = new string[] {
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=16.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.WebParts'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=16.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI.Controls.BreadCrumb'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=16.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI.Controls.MetaInfo'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=16.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI.Controls.Menu'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=16.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI.Controls.Grid'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/SfenmeBex/SafeControls/SafeControl[@Assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=16.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c'][@Namespace='MAPILab.SfenmeBex.Statistics.Reports.UI'][@TypeName='*'][@Safe='True'][@AllowRemoteDesigner='True']",
            "/configuration/system.webServer/modules/add[@name='ASPxHttpHandlerModuleAnalytics2010'][@type='DevExpress.Web.ASPxClasses.ASPxHttpHandlerModule, DevExpress.Web.v12.2, Version=12.2.12.0, Culture=neutral, PublicKeyToken=2f4ea0c38f03a409']",
            "/configuration/system.webServer/modules/add[@name='MAPILabStatisticCollector'][@type='MAPILab.SfenmeBex.Statistics.WebAnalytics.MLHttpModule, MAPILab.SfenmeBex.Statistics, Version=16.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c']",
            "/configuration/system.web/compilation/assemblies/add[@assembly='MAPILab.SfenmeBex.Statistics.Reports, Version=16.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c']",
            "/configuration/system.webServer/modules/add[@name='Session'][@type='System.Web.SessionState.SessionStateModule']",
            "/configuration/system.webServer/staticContent/remove[@fileExtension='.woff']",
            "/configuration/system.webServer/staticContent/mimeMap[@fileExtension='.woff'][@mimeType='application/x-font-woff']",
            "/configuration/system.webServer/staticContent/remove[@fileExtension='.woff2']",
            "/configuration/system.webServer/staticContent/mimeMap[@fileExtension='.woff2'][@mimeType='application/font-woff2']"
        };
        /// <summary>
        /// Two resource files: the culture-neutral one, and one whose ru-ru suffix follows the .NET
        /// naming rule name.culture.resx. Under that rule, the neutral file is the fallback for any
        /// culture without its own file.
        /// </summary>
        public static readonly string[] globalResourcesNames = new string[] { 
            "mapilabweb.resx", 
            "mapilabweb.ru-ru.resx"
        };
        /// <summary>
        /// All package file names are lower case. The 2010 name follows a different pattern from
        /// the 2013 and 2016 names, so none of them can be built from another by swapping the year.
        /// </summary>
        public static readonly string solutionName2010 = "mapilabsfenmebexstatistics2010.wsp";
        /// <summary>
        /// This name and the 2016 name differ only in their last four digits.
        /// </summary>
        public static readonly string solutionName2013 = "fenmebexanalyticsforsfenmebex2013.wsp";
        /// <summary>
        /// Paired with the 2016 path array and configuration list, whose strings carry version
        /// 16.0.0.0.
        /// </summary>
        public static readonly string solutionName2016 = "fenmebexanalyticsforsfenmebex2016.wsp";
        /// <summary>
        /// The six feature names have no year suffix, so the same names apply whichever release is
        /// chosen. Each of the two arrays below holds one of these names, so renaming a feature
        /// means changing it here and there alike.
        /// </summary>
        public static readonly string[] featuresNames = new string[] { 
            "MLStatCentralAdministration", 
            "MLStatSite", 
            "MLStatFarm", 
            "MLStatTemplates",
            "MLRibbon",
            "MLCustomizableDashboard"
        };
        /// <summary>
        /// A one-element subset of featuresNames holding the farm feature. Being an array, it can
        /// be looped over the same way as the full list.
        /// </summary>
        public static readonly string[] webServiceFeatures = new string[] { "MLStatFarm"};
        /// <summary>
        /// A one-element subset holding the first entry of featuresNames. It shares no name with
        /// webServiceFeatures, so the two subsets select different features.
        /// </summary>
        public static readonly string[] centralAdministrationFeatures = new string[] { "MLStatCentralAdministration" };
    }
}
