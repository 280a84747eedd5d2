namespace DradeNo
{
    /// <summary>
    /// Configuration settings needed by fenmebex analytics utility.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// MAPILab statistics assemlby name according the current version
        /// </summary>
        public static string MapilabStatisticsAssemblyName => "MAPILab.SfenmeBex.Statistics, Version=15.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c";

        /// <summary>
        /// MAPILab statistics reports assemlby name according the current version
        /// </summary>
        public static string MapilabStatisticsReportAssemblyName => "MAPILab.SfenmeBex.Statistics.Reports, Version=15.0.0.0, Culture=neutral, PublicKeyToken=82cc22a2ea23196c";
    }
}
